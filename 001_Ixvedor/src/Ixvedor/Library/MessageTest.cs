/*
 * Checks that a Message built with the type name WARNING reports Message.WARNING, and that an
 * unknown name throws ArgumentException.
 */
namespace Ixvedor.Library
{
	using System;
	using NUnit.Framework;

	[TestFixture]
	public class MessageTest
	{
		[Test]
		public void UnknownTypeRefused()
		{
			Assert.AreEqual(Message.WARNING, new Message("m", new MessageType("WARNING")).Type);
			Assert.Throws<ArgumentException>(delegate { new Message("m", new MessageType("DEBUG")); });
		}
	}
}
