using System;
using System.Reflection;
using System.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welvanix.DisplayLink.Inputs.OesFootball.Tests
{
	public class PublisherCheckTests
	{
		[Fact]
		public void ModuleRefusesAnEntryProgramWithoutThePublishersKey()
		{
			// Created as the example does, as the host would: the type initializer refuses.
			var thrown = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(typeof(OesFootball)));

			Assert.IsType<TypeInitializationException>(thrown.InnerException);
			Assert.IsType<SecurityException>(thrown.InnerException.InnerException);
		}
	}
}
