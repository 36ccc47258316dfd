/*
 * Constructor of the extension-method group: the candidates found through the call context, and
 * the receiver expression that becomes the first argument.
 */
using System.Linq;

namespace Interception
{
	internal partial class ProxyInterceptor
	{
		/// <summary>
		/// The group holds context's candidate methods, queried on the receiver's type; the receiver
		/// is kept in CurrentNode until RewriteNode binds it and puts it first.
		/// </summary>
		public ProxyInterceptor(MethodDispatch.CallContext context, ExpressionModel.Expression2 receiver, Context.SourceLocation location)
			: base(context.Methods.Cast<ModelMembers.ArrayNode>().ToList(), receiver.Type, location)
		{
			callContext = context;
			CurrentNode = receiver;
		}
	}
}
