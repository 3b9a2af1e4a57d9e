/*
 * Builds status messages that pair optional text, an optional exception, one of three severity
 * types and an integer code. Every public constructor chains into the four-argument one, which
 * rejects any type whose string is not INFO, WARNING or ERROR. MessageType compares by its string,
 * so a separately created MessageType with one of those names is accepted. MessageException wraps
 * a Message so it can be thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Debug=System.Diagnostics.Debug;

namespace Ixvedor.Library
{
	public class Message
	{
		public static readonly MessageType INFO = new MessageType("INFO");
		public static readonly MessageType WARNING = new MessageType("WARNING");
		public static readonly MessageType ERROR = new MessageType("ERROR");
		/// <summary>
		/// Int32.MaxValue marks a message with no code and 0 marks success; both serve as
		/// constructor defaults.
		/// </summary>
		public static readonly int NO_CODE = Int32.MaxValue;
		public static readonly int OK_CODE = 0;

		/// <summary>
		/// Must stay declared after INFO: static fields initialise in text order, and otherwise the
		/// constructor's type check would call Equals on null.
		/// </summary>
		public static readonly Message OK_MESSAGE = new Message("", Message.INFO, Message.OK_CODE);

		private string msg;
		private MessageType type;
		private System.Exception exception;
		private int code = NO_CODE;
		protected Message()
		{
		}

		public Message(string msg) : this(msg, Message.INFO, Message.NO_CODE)
		{
		}

		public Message(System.Exception e) : this((string)null, e, Message.INFO, Message.NO_CODE)
		{
		}

		public Message(System.Exception e, MessageType type) : this((string)null, e, type, Message.NO_CODE)
		{
		}

		public Message(string msg, System.Exception e) : this(msg, e, Message.INFO, Message.NO_CODE)
		{
		}

		public Message(string msg, MessageType type, int code) : this(msg, null, type, code)
		{
		}

		public Message(string msg, MessageType type) : this(msg, type, Message.NO_CODE)
		{
		}

		public Message(string msg, int code) : this(msg, Message.INFO, code)
		{
		}

		/// <summary>
		/// Copies text, type and code only; the source's exception is not carried over.
		/// </summary>
		public Message(Message msg) : this(msg.Info, msg.Type, msg.Code)
		{
		}

		public Message(string msg, System.Exception e, MessageType type, int code)
		{
			this.msg = msg;
			this.exception = e;
			this.type = type;
			this.code = code;

			if (!type.Equals(Message.INFO) && !type.Equals(Message.WARNING) && !type.Equals(Message.ERROR))
			{
				throw new System.ArgumentException("Unknown message type", type.ToString());
			}
		}

		public int Code
		{
			get
			{
				return code;
			}

		}

		public string Info
		{
			get
			{
				return this.msg;
			}

		}

		public MessageType Type
		{
			get
			{
				return this.type;
			}

		}

		public Exception Exception
		{
			get
			{
				return this.exception;
			}

		}

		/// <summary>
		/// C# string concatenation treats null text as empty, so appending to a message without
		/// text yields just m.
		/// </summary>
		public string append(string m)
		{
			msg += m;
			return msg;
		}

		/// <summary>
		/// Falls back to the exception's message when no text was given, and returns null when
		/// neither is present.
		/// </summary>
		public override string ToString()
		{
			if (this.msg == null)
			{
				if (exception == null)
				{
					return null;
				}
				else
				{
					return exception.Message;
				}
			}
			return this.msg;
		}
	}

	[Serializable]
	public class MessageType
	{
		private string type;

		public MessageType(string type)
		{
			this.type = type;
		}

		public override bool Equals(System.Object obj)
		{
			if (this == obj)
			{
				return true; // same object
			}

			if (obj is MessageType)
			{
				string otherType = ((MessageType) obj).type;
				return type.Equals(otherType);
			}

			return false;
		}

		public override int GetHashCode()
		{
			return type.GetHashCode();
		}

		public override string ToString()
		{
			return type;
		}
	}

	public class MessageException : System.ApplicationException
	{
		private Message msg;

		/// <summary>
		/// The base exception gets no message here; callers read the details through ExpMessage.
		/// </summary>
		public MessageException(Message msg)
		{
			this.msg = msg;
		}

		public Message ExpMessage
		{
			get
			{
				return msg;
			}

		}
	}
}
