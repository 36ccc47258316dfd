/*
 * An exception exposing a list of messages and a detail string through read-only properties.
 */
using System;

namespace MessageExceptions
{
	internal class MultiMessageException : Exception
	{
		public string[] Messages
		{
			get
			{
				return this.messages;
			}
		}

		public string Detail
		{
			get
			{
				return this.detail;
			}
		}

		private string[] messages;

		private string detail;

		// detail: what the messages answer (a completion's prefix); messages: the answers.
		public MultiMessageException(string detail, string[] messages)
		{
			this.detail = detail;
			this.messages = messages;
		}
	}
}
