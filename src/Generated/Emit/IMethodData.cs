/*
 * What MethodEmitter needs from the method declaration it emits: name, location and display text,
 * parameters, calling convention and member type, the body block, and the IL writer for that
 * body.
 */
namespace Generated.Emit
{
    public interface IMethodData
    {
        string GetMemberName();
        Context.SourceLocation GetLocation();
        string ToString2();
        bool IsAccessor();
        Signatures.MethodSignature GetParameters();
        System.Reflection.CallingConventions GetCallingConventions();
        ModelTypes.TypeInfo GetMemberType();
        Targets.AttributeTarget GetBlock();
        ILWriting.ILWriter CreateEmitContext(System.Reflection.Emit.ILGenerator generator, TreeBuilding.TreeBuilder builder);
    }
}
