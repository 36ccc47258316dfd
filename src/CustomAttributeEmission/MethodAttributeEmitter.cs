/*
 * Attaches one custom attribute to an emitted method, encoded as a byte blob that holds the
 * scope's assembly name followed by a null entry. Nothing is attached when the current emit
 * services expose no attribute source.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ComparisonSupport;
using ModelMethods;
using ModuleCompilation;
using Scopes;
using Serialization;

namespace CustomAttributeEmission
{
	public class MethodAttributeEmitter : CustomAttributeBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodAttributeEmitter(EmitContext context, string namespaceName, string typeName) : base(context, namespaceName, typeName)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyMethodAttributes(MethodBuilder methodBuilder, EmitScope scope)
		{
			AttributeBuilderSource source = EmitServices.Current().MethodAttributeSource.Get();
			if (source == null)
			{
				return;
			}
			BinaryBufferWriter writer = new BinaryBufferWriter();
			writer.WriteAssemblyName(scope);
			writer.WriteNull();
			List<Assembly> assemblies;
			// ToArray also returns the assemblies that the blob refers to, and these go to
			// ReleaseAssemblies once the attribute has been set.
			methodBuilder.SetCustomAttribute(source.GetConstructor(), writer.ToArray(out assemblies));
			EmitServices.ReleaseAssemblies(assemblies);
		}
	}
}
