/*
 * Base of the generated classes that hold the variables an anonymous function captures from an
 * enclosing body (closure storeys): a lambda that captures them becomes a method of such a class.
 */
namespace StoreyClasses
{
	public abstract class NestedScope : Scopes.EmitScope
	{
	}
}
