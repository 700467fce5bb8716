/*
 * Decodes the byte stream from a scoreboard controller on a serial port into per-module digit
 * values, decimal points, special-character flags and horn state, all held in a Scoreboard object.
 * Each byte is either a module-select byte, which also finishes handling of the module just left,
 * or a digit byte, which is read as a control code or a value depending on the last select byte.
 * Leaving the status module updates the board state, and leaving module 1 compares its judge
 * digits with the last reading, raising reset, start, blank and diver events. Template items are
 * then read back from that stored state as text, time or single-character strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using Welvanix.DisplayLink.Interfaces.DataInput;

namespace Welvanix.DisplayLink.Inputs.OesFootball
{
    internal sealed class OesColoradoScoreboard : IDisposable
    {

        #region Fields

        /// <summary>
        /// Static, so every instance shares this one dictionary; nothing here adds entries to it.
        /// </summary>
        private static readonly Dictionary<string, TemplateDataItem> availableItems = new Dictionary<string, TemplateDataItem>();

        private readonly int[] cmd = new int[10];

        private readonly SerialPort _incPort;

        /// <summary>
        /// Holds the decoded state of every module; the receive handler writes it and the Get
        /// methods read it back.
        /// </summary>
        private readonly Scoreboard _scbd;

        /// <summary>
        /// Taken from bit 0 of the latest module-select byte; while set, the digit bytes that
        /// follow are control codes rather than values.
        /// </summary>
        private bool _currentControl;

        /// <summary>
        /// Module number 0..31 decoded from the latest select byte; every digit byte that follows
        /// is stored under it.
        /// </summary>
        private int _currentModule;

        private ScoreboardState _currentScoreboardState;

        /// <summary>
        /// Last trimmed reading of module 1 positions 8-9; only its change between blank and
        /// non-blank raises a diver event.
        /// </summary>
        private string _judge1 = String.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Port settings are fixed except parity; the handler is attached before opening so that no
        /// data arriving after the open is missed.
        /// </summary>
        public OesColoradoScoreboard(string portName, Parity parity)
        {
            _incPort = new SerialPort();
            _scbd = new Scoreboard();
            _incPort.BaudRate = 9600;
            _incPort.DataBits = 8;
            _incPort.Parity = parity;
            _incPort.StopBits = StopBits.One;
            _incPort.DataReceived += DataRcvd;

            // Only a non-empty name starting with "COM" (ordinal compare) is assigned and opened;
            // any other name leaves the port unopened and PortOpen false.
            if (!(portName == null || string.IsNullOrEmpty(portName) || !portName.StartsWith("COM", StringComparison.Ordinal)))
            {
                _incPort.PortName = portName;
                // PortOpen records only whether this first open succeeded; calling ClosePort or
                // OpenPort later does not update it.
                PortOpen = OpenPort();
            }
            else
            {
                PortOpen = false;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// DiverScores and NextDiver are raised from the receive handler with null event arguments,
        /// on whatever thread delivers the serial data.
        /// </summary>
        public event EventHandler<EventArgs> DiverScores;

        public event EventHandler<EventArgs> NextDiver;

        /// <summary>
        /// These four events are raised only from the CurrentScoreboardState setter.
        /// </summary>
        public event EventHandler<EventArgs> ScoreboardBlank;

        public event EventHandler<EventArgs> ScoreboardBlankWithTime;

        public event EventHandler<EventArgs> ScoreboardReset;

        public event EventHandler<EventArgs> ScoreboardStart;

        #endregion

        #region Properties

        public static Dictionary<string, TemplateDataItem> AvailableItems
        {
            get
            {
                return availableItems;
            }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public bool PortOpen { get; private set; }

        public int TimerNumber { get; set; }

        private ScoreboardState CurrentScoreboardState
        {
            get
            {
                return _currentScoreboardState;
            }
            set
            {
                // Events fire only on a change of state. Start fires only when the previous state
                // is known, so the first transition to running raises nothing.
                if (value != _currentScoreboardState)
                {
                    if (value == ScoreboardState.Reset)
                    {
                        if (ScoreboardReset != null)
                        {
                            ScoreboardReset(this, new EventArgs());
                        }
                    }
                    else if (value == ScoreboardState.Running && _currentScoreboardState != ScoreboardState.Unknown)
                    {
                        if (ScoreboardStart != null)
                        {
                            ScoreboardStart(this, new EventArgs());
                        }
                    }
                    else if (value == ScoreboardState.TotalBlank)
                    {
                        if (ScoreboardBlank != null)
                        {
                            ScoreboardBlank(this, new EventArgs());
                        }
                    }
                    else if (value == ScoreboardState.BlankWithTime)
                    {
                        if (ScoreboardBlankWithTime != null)
                        {
                            ScoreboardBlankWithTime(this, new EventArgs());
                        }
                    }
                }
                _currentScoreboardState = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any exception from closing is swallowed and reported as false.
        /// </summary>
        public bool ClosePort()
        {
            try
            {
                _incPort.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the stored decimal-point flag, which control-code bytes set when their bit 1 is
        /// clear.
        /// </summary>
        public bool DecPointLit(int module, int digit)
        {
            return _scbd.BoardData[module].ModuleData[digit].DecPoint;
        }

        /// <summary>
        /// Only the template item's format and position are used; the other arguments are ignored.
        /// Text items read as digits, Timer items as a time and Image items as their one digit.
        /// A null item or any other format returns an empty string.
        /// </summary>
        public string GetDataItem(int sourceToUse, string code, int? index, string options, TemplateDataItem tdi)
        {
            if (tdi != null)
            {
                // For Timer and Time items, DigitCount is passed as the number of digits to read
                // starting at position 4.
                switch (tdi.Format)
                {
                    case TemplateDataFormat.Text:
                    case TemplateDataFormat.DigitsOnly:
                        return GetDigits(tdi.Module, tdi.StartDigit, tdi.DigitCount, -1, -1);
                    case TemplateDataFormat.Timer:
                    case TemplateDataFormat.Time:
                        return GetTime(tdi.Module, tdi.DigitCount);
                    case TemplateDataFormat.Image:
                    case TemplateDataFormat.SingleDigit:
                        return GetDigit(tdi.Module, tdi.StartDigit).ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Any exception from opening, such as a busy or missing port, is swallowed and reported as
        /// false.
        /// </summary>
        public bool OpenPort()
        {
            try
            {
                _incPort.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Releases only the serial port; the static item dictionary is left as it is.
        /// </summary>
        public void Dispose()
        {
            _incPort.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A value of 15 or more gives a blank in both branches, so the stored value 15 is used as
        /// "blank digit". Plain values 0..14 become a single uppercase hex character, for example
        /// 12 becomes 'C'.
        /// </summary>
        private static char DataToChar(int data, bool spec)
        {
            if (spec)
            {
                switch (data)
                {
                    case 0: return 'r';
                    case 1: return 'o';
                    case 2: return 'F';
                    case 4: return 'H';
                    case 6: return 'U';
                    case 7: return 'n';
                    case 8: return 'c';
                    case 10: return 'L';
                    case 11: return 'P';
                    case 12: return '_';
                    case 13: return '-';
                    default: return ' ';
                }
            }
            else if (data < 15)
            {
                // For example, 11 formats as "B", and its first character is returned.
                return data.ToString("X", CultureInfo.InvariantCulture)[0];
            }

            return ' ';
        }

        /// <summary>
        /// All decoding is stateful across calls: the current module and control flag carry over
        /// from one batch of bytes to the next, so a module's data may be split across several
        /// events.
        /// </summary>
        private void DataRcvd(object sender, SerialDataReceivedEventArgs e)
        {
            // The buffer is sized from the bytes waiting at this moment; bytes that arrive later
            // are read by a later event.
            byte[] received = new byte[_incPort.BytesToRead];
            if (_incPort.IsOpen)
            {
                _incPort.Read(received, 0, received.Length);
                for (int index = 0; index < received.Length; index++)
                {
                    int data = received[index];
                    // High bit set marks a module-select byte. Before switching, the module just
                    // left is evaluated, because by now all of its digit data has been stored.
                    if ((data & 0x80) == 0x80)
                    {
                        /* Module select code. */
                        if (_currentModule == Scoreboard.StatusModule)
                        {
                            // Status module
                            if (DecPointLit(Scoreboard.StatusModule, 1))
                            {
                                // The status module's decimal point at position 1 means reset and
                                // takes precedence over the blank checks.
                                CurrentScoreboardState = ScoreboardState.Reset;
                            }
                            else
                            {
                                // Any board state other than the two blank states is treated as
                                // running.
                                ScoreboardState OrgBoardState = _scbd.BlankState();
                                if (OrgBoardState == ScoreboardState.BlankWithTime ||
                                    OrgBoardState == ScoreboardState.TotalBlank)
                                {
                                    CurrentScoreboardState = OrgBoardState;
                                }
                                else
                                {
                                    CurrentScoreboardState = ScoreboardState.Running;
                                }
                            }
                        }
                        else if (_currentModule >= 1 && _currentModule <= 10)
                        {
                            if (_currentModule == 1)
                            {
                                // Reads positions 8 and 9 of module 1, or of module 0 when module
                                // 1 is flagged universal; blank digits trim away to an empty
                                // string.
                                string judge1 = GetDigits(1, 8, 2, -1, -1).Trim();
                                if (judge1 == String.Empty && _judge1 != string.Empty && NextDiver != null)
                                {
                                    // Judge digits going from shown to blank signals the next
                                    // diver; going from blank to shown signals that scores are up.
                                    NextDiver(this, null);
                                }
                                else if (judge1 != String.Empty && _judge1 == string.Empty &&
                                         DiverScores != null)
                                {
                                    DiverScores(this, null);
                                }
                                _judge1 = judge1;
                            }
                        }
                        // Bits 1-5 are active low. For example, 0xBC inverts to 0x43, masked gives
                        // 0x02, and shifting gives module 1. The result always falls within 0..31.
                        _currentModule = (~data & 0x3E) >> 1;
                        // Bit 6 marks the module as universal; GetDigits and GetTime then read its
                        // digits from module 0.
                        _scbd.BoardData[_currentModule].Univ = (data & 0x40) == 0x40;
                        // Bit 0 decides how the following digit bytes of this module are read.
                        _currentControl = (data & 0x01) == 0x01;
                    }
                    else
                    {
                        /* Digit data. */
                        int digitPos = (data & 0x70) >> 4;
                        // Bits 4-6 give the position: 0 maps to position 1, and 1..7 map to
                        // positions 3..9. Positions 0 and 2 are never addressed directly; they
                        // hold the leading digit in front of positions 1 and 3.
                        if (digitPos == 0)
                        {
                            digitPos = 1;
                        }
                        else
                        {
                            digitPos = digitPos + 2;
                        }

                        if (_currentControl)
                        {
                            /* Control code. */
                            if (_currentModule != 0)
                            {
                                // Control bits are active low. Module 0 never gets special
                                // characters, so its digits always read as hex or blank.
                                _scbd.BoardData[_currentModule].ModuleData[digitPos].SpecChar = ((data & 0x01) == 0);
                            }
                            else
                            {
                                _scbd.BoardData[_currentModule].ModuleData[digitPos].SpecChar = false;
                            }

                            _scbd.BoardData[_currentModule].ModuleData[digitPos].DecPoint = ((data & 0x02) == 0);
                            if (digitPos == 7)
                            {
                                // Only the control code for position 7 carries the horn bit, which
                                // is bit 3 and active low.
                                _scbd.BoardData[_currentModule].Horn = ((data & 0x08) == 0);
                            }
                        }
                        else
                        {
                            /* Data bit. */
                            int newValue = ~data & 0xF;
                            // A leading 1 is kept apart from its low digit, so while it is lit a
                            // value with the same low digit is still a change.
                            if (newValue != _scbd.BoardData[_currentModule].ModuleData[digitPos].Value ||
                                (digitPos <= 3 && _scbd.BoardData[_currentModule].ModuleData[digitPos - 1].Value == 1))
                            {
                                // Positions 1 and 3 can carry a value of 10..12, shown as a
                                // leading 1 at the position before plus the low digit. For
                                // example, 11 stores 1 and 1, which reads as "11".
                                if (digitPos <= 3)
                                {
                                    if (newValue >= 10 && newValue <= 12)
                                    {
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos - 1].Value = 1;
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos - 1].Updated = true;
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos].Value = newValue - 10;
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos].Updated = true;
                                    }
                                    else
                                    {
                                        // Any other value blanks the leading position by storing
                                        // 15, which DataToChar shows as a space.
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos - 1].Value = 15;
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos - 1].Updated = true;
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos].Value = newValue;
                                        _scbd.BoardData[_currentModule].ModuleData[digitPos].Updated = true;
                                    }
                                }
                                else
                                {
                                    _scbd.BoardData[_currentModule].ModuleData[digitPos].Value = newValue;
                                    _scbd.BoardData[_currentModule].ModuleData[digitPos].Updated = true;
                                }
                            }
                            else
                            {
                                // When the value is unchanged, the Updated flags are cleared so
                                // that only positions changed by the latest byte stay marked.
                                _scbd.BoardData[_currentModule].ModuleData[digitPos].Updated = false;
                                if (digitPos <= 3)
                                {
                                    _scbd.BoardData[_currentModule].ModuleData[digitPos - 1].Updated = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The special-character flag of the position decides which character table applies to its
        /// stored value.
        /// </summary>
        private char GetDigit(int module, int digit)
        {
            return DataToChar(_scbd.BoardData[module].ModuleData[digit].Value,
                              _scbd.BoardData[module].ModuleData[digit].SpecChar);
        }

        /// <summary>
        /// Reads numDigits positions as text and trims the result. A decimal point or colon is
        /// added only at the given logical index, and only if it is lit; passing -1 disables either
        /// mark.
        /// </summary>
        private string GetDigits(int module, int startDigit, int numDigits, int decPointPos, int colonPos)
        {
            // Requests past 31 modules or 30 positions return an empty string instead of indexing.
            if (module <= 31 && startDigit + numDigits <= 30)
            {
                int ModNum;
                // A universal module's positions above 3 come from module 0; positions 0..3 still
                // come from the module itself.
                if (_scbd.BoardData[module].Univ && startDigit > 3)
                {
                    ModNum = 0;
                }
                else
                {
                    ModNum = module;
                }

                StringBuilder buildStr = new StringBuilder();
                // A single digit asked for at position 0 or 2 returns the leading digit plus the
                // digit after it. For example, a leading 1 and a 2 give "12"; a blank leader trims
                // to "2".
                if ((startDigit == 0 || startDigit == 2) && numDigits == 1)
                {
                    return $"{GetDigit(ModNum, startDigit)}{GetDigit(ModNum, (startDigit + 1))}".Trim();
                }

                // count is the position actually read, while digit is the logical index used for
                // the colon and decimal-point checks; the two differ only when reading starts at
                // position 1.
                int count = startDigit;
                for (int digit = startDigit; digit < startDigit + numDigits; digit++)
                {
                    // Decimal-point flags are read from the requested module even when the digits
                    // come from module 0.
                    if (colonPos >= 0 && digit == colonPos && DecPointLit(module, count))
                    {
                        buildStr.Append(':');
                    }

                    // Modules 25-30 read from digit 0 skip digits 0 and 2.
                    if (ModNum >= 25 && ModNum <= 30 && startDigit == 0)
                    {
                        switch (digit)
                        {
                            case 0:
                            case 2:
                                count++;
                                continue;
                        }
                    }

                    buildStr.Append(GetDigit(ModNum, count));
                    if (decPointPos >= 0 && digit == decPointPos && DecPointLit(module, count))
                    {
                        buildStr.Append('.');
                    }

                    /* skip to next module. */
                    if (count == 1 && startDigit == 1)
                    {
                        // Starting at position 1, the leading position 2 is skipped. For example,
                        // startDigit 1 with numDigits 3 reads positions 1, 3 and 4.
                        count++;
                    }

                    count++;
                }

                // A decimal point behind only blank digits returns an empty string instead of a
                // lone ".".
                if (buildStr.ToString().Trim() == ".")
                {
                    return string.Empty;
                }

                return buildStr.ToString().Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Two logical modules share each module from 25 up. For example, module 3 gives
        /// floor(2/2)+25 = 26 and module 4 gives 26 too; odd modules use positions 1, 3, 4 and 5,
        /// and even modules use positions 6 to 9.
        /// </summary>
        private string GetSplitTime(int module)
        {
            var ModNum = (int) Math.Floor((double) (module - 1) / 2) + 25;
            int digitOffset = (module % 2) == 0 ? 6 : 0;
            char[] digits = new char[4];
            if (digitOffset == 0)
            {
                digits[0] = GetDigit(ModNum, 1);
                digits[1] = GetDigit(ModNum, 3);
                digits[2] = GetDigit(ModNum, 4);
                digits[3] = GetDigit(ModNum, 5);
                // A lit decimal point at the third digit gives minutes form such as "1:23.4". A
                // lit one at the second digit gives seconds form such as "12.34". With neither lit
                // the result is empty.
                if (DecPointLit(ModNum, 4))
                {
                    return $"{digits[0]}:{digits[1]}{digits[2]}.{digits[3]}";
                }
                else if (DecPointLit(ModNum, 3))
                {
                    return $"{digits[0]}{digits[1]}.{digits[2]}{digits[3]}";
                }

                return string.Empty;
            }

            digits[0] = GetDigit(ModNum, 6);
            digits[1] = GetDigit(ModNum, 7);
            digits[2] = GetDigit(ModNum, 8);
            digits[3] = GetDigit(ModNum, 9);
            if (DecPointLit(ModNum, 8))
            {
                return $"{digits[0]}:{digits[1]}{digits[2]}.{digits[3]}";
            }
            else if (DecPointLit(ModNum, 7))
            {
                return $"{digits[0]}{digits[1]}.{digits[2]}{digits[3]}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads positions 6 to 9 and adds a colon after position 7 when its decimal point is lit.
        /// For example, digits 1, 2, 3 and 4 give "12:34". The result is not trimmed.
        /// </summary>
        private string GetSys6PCTime(int module)
        {
            if (module <= 31)
            {
                StringBuilder buildStr = new StringBuilder();
                for (int digit = 6; digit < 10; digit++)
                {
                    if (digit == 7 && DecPointLit(module, digit))
                    {
                        buildStr.Append(GetDigit(module, digit));
                        buildStr.Append(':');
                    }
                    else
                    {
                        buildStr.Append(GetDigit(module, digit));
                    }
                }

                return buildStr.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads count positions from position 4 upward and builds a clock string, adding marks
        /// from decimal points or, on module 0, always. For example, on module 0 with count 5 and
        /// digits 1 to 5, the result is "12:34.5". The result is not trimmed.
        /// </summary>
        private string GetTime(int module, int count)
        {
            if (module <= 31)
            {
                int ModNum;
                // Unlike GetDigits, every position of a universal module comes from module 0,
                // position 4 included.
                if (_scbd.BoardData[module].Univ)
                {
                    ModNum = 0;
                }
                else
                {
                    ModNum = module;
                }

                StringBuilder buildStr = new StringBuilder();
                for (int digit = 4; digit < count + 4; digit++)
                {
                    if (digit == 6)
                    {
                        // The colon goes before position 6 only when position 5 shows a character,
                        // so a blank minutes digit leaves no stray colon.
                        if (module == 0 || (DecPointLit(module, digit) && GetDigit(ModNum, digit - 1) != ' '))
                        {
                            buildStr.Append(':');
                        }

                        buildStr.Append(GetDigit(ModNum, digit));
                        continue;
                    }

                    if (digit == 7)
                    {
                        // A decimal point after position 7 separates seconds from tenths; on
                        // module 0 it is always added, even when it ends the string.
                        if (DecPointLit(module, digit) || module == 0)
                        {
                            buildStr.Append(GetDigit(ModNum, digit));
                            buildStr.Append('.');
                            continue;
                        }
                    }

                    // A lit point at position 5 puts a decimal point after it; this is checked
                    // last, since positions 6 and 7 have already continued to the next digit.
                    if (digit == 5 && DecPointLit(module, digit))
                    {
                        buildStr.Append(GetDigit(ModNum, digit));
                        buildStr.Append('.');
                        continue;
                    }

                    buildStr.Append(GetDigit(ModNum, digit));
                }

                return buildStr.ToString();
            }

            return string.Empty;
        }

        #endregion

    }
}
