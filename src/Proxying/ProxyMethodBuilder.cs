/*
 * Creates uniquely numbered public static proxy methods, one per call, each wrapping the given
 * expression.
 */
using System.Runtime.CompilerServices;

using AttributeRecords;
using Context;
using Messages;
using Navigation;
using ModelFields;
using Syntax;

namespace Proxying
{
	using ModifierFlags = global::ModifierFlags.ModifierFlags;

	internal sealed class ProxyMethodBuilder : NodeView
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackHandle BuildProxyMethod(ExpressionNode expression, SourceLocation location)
		{
			// The counter is read and then incremented: with the counter at 3, this proxy gets
			// suffix 3 and the next gets 4.
			int index = ProxyMethodCount;
			ProxyMethodCount = index + 1;

			AccessorMethod method = new NodeView.HostRule(
				this,
				expression,
				ModifierFlags.PUBLIC | ModifierFlags.STATIC,
				StringTable.XXj41KveaYT(80708) + index.ToString(StringTable.XXj41KveaYT(4042)),
				null,
				location);
			method.DefineBuilder();
			PAHZsbK4vS(method);
			return method.LuJkl1YVWf();
		}
	}
}
