/*
 * Without a Server running, constructing Form1 must throw from its employee query.
 */
using System;
using Xunit;

namespace EvidencePrace.Tests
{
	public class StartTests
	{
		[Fact]
		public void WithoutServerTheMainWindowThrowsForProgramsMessageBox()
		{
			Assert.ThrowsAny<Exception>(() => new Form1());
		}
	}
}
