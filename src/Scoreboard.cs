namespace Welvanix.DisplayLink.Inputs.OesFootball
{
	/// <summary>
	/// What the controller has lit, as OesColoradoScoreboard decodes it.
	/// </summary>
	internal enum ScoreboardState
	{
		// Zero: no state is known yet.
		Unknown = 0,
		Reset,
		Running,
		TotalBlank,
		BlankWithTime
	}

	/// <summary>
	/// The board's modules 0-31, each with digits 0-9. A new board is blank: every digit holds 15.
	/// </summary>
	internal sealed class Scoreboard
	{
		internal const int StatusModule = 15;

		public Scoreboard()
		{
			BoardData = new Module[32];
			for (int module = 0; module < BoardData.Length; module++)
			{
				BoardData[module] = new Module();
			}
		}

		public Module[] BoardData { get; }

		/// <summary>
		/// TotalBlank when no digit of any module but the status module holds a value,
		/// BlankWithTime when only module 0 (the running time) does, else Running.
		/// </summary>
		public ScoreboardState BlankState()
		{
			bool timeLit = false;
			for (int module = 0; module < BoardData.Length; module++)
			{
				if (module == StatusModule)
				{
					continue;
				}

				foreach (Digit digit in BoardData[module].ModuleData)
				{
					if (digit.Value != 15)
					{
						if (module != 0)
						{
							return ScoreboardState.Running;
						}

						timeLit = true;
					}
				}
			}

			return timeLit ? ScoreboardState.BlankWithTime : ScoreboardState.TotalBlank;
		}

		internal sealed class Module
		{
			public Module()
			{
				ModuleData = new Digit[10];
				for (int digit = 0; digit < ModuleData.Length; digit++)
				{
					ModuleData[digit] = new Digit();
				}
			}

			public Digit[] ModuleData { get; }

			public bool Univ { get; set; }

			public bool Horn { get; set; }
		}

		internal sealed class Digit
		{
			public int Value { get; set; } = 15;

			public bool SpecChar { get; set; }

			public bool DecPoint { get; set; }

			public bool Updated { get; set; }
		}
	}
}
