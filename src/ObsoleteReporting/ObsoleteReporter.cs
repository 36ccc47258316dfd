/*
 * Reports use of a member marked with ObsoleteAttribute to a DiagnosticSink. It is an error when
 * IsError is set, and otherwise a warning whose form depends on whether the attribute carries a
 * message.
 */
using System;
using System.Runtime.CompilerServices;

namespace ObsoleteReporting
{
	internal static class ObsoleteReporter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReportObsolete(object attribute, object memberName, Context.SourceLocation location, object sink)
		{
			// Every argument is typed object and cast here, so the wrong runtime types throw
			// InvalidCastException. The error path passes the message even when it is null or
			// empty.
			if (((ObsoleteAttribute)attribute).IsError)
			{
				Sinks.DiagnosticSink diagnosticSink = (Sinks.DiagnosticSink)sink;
				int code = 619;
				Context.SourceLocation source = location;
				string id = Messages.StringTable.Get(20726);
				string text = (string)memberName;
				string message = ((ObsoleteAttribute)attribute).Message;
				diagnosticSink.Error(code, source, id, text, message);
				return;
			}
			// Null and empty messages both lead to the warning without a message.
			if (string.IsNullOrEmpty(((ObsoleteAttribute)attribute).Message))
			{
				((Sinks.DiagnosticSink)sink).WarningWithoutMessage(612, 1, location, Messages.StringTable.Get(20778), (string)memberName);
				return;
			}
			((Sinks.DiagnosticSink)sink).Warning(618, 2, location, Messages.StringTable.Get(20726), (string)memberName, ((ObsoleteAttribute)attribute).Message);
		}
	}
}
