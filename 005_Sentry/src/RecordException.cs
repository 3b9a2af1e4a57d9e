/*
 * Carries the underlying exception and the split line that failed, plus a message and stack trace
 * that the thrower fills in after construction through the setters.
 */
using System;

public class RecordException : Exception
{
	Exception exception;
	string [] record;
	string msg;
	string trace;

	public RecordException (Exception e,string[] rec)
	{
		this.exception=e;
		this.record=rec;
	}

	public Exception Exception
	{
		get
		{
			return exception;
		}
	}

	public string [] Record
	{
		get
		{
			return record;
		}
	}

	public string RecordMessage
	{
		get
		{
			return msg;
		}
		set
		{
			this.msg=value;
		}
	}

	public string RecordStackTrace
	{
		get
		{
			return trace;
		}
		set
		{
			this.trace=value;
		}
	}
}
