/*
 * Builds and inspects the parameter lists of compiled methods: each list pairs an array of
 * Argument entries (Parameters) with a parallel TypeInfo array (Types), which may be null until it
 * is resolved. Factory methods create lists from arguments and types, put one argument at the
 * front, or append arguments while renaming clashing names. After construction, ApplyAttributes,
 * TryBindModifiers, DefineParameters, EmitParameterTypes and BindArguments each walk Parameters by
 * position, so index i in both arrays must always describe the same parameter. CompareSignatures
 * sets flag bits for how two lists of equal types differ in modifiers or array shape.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ParameterLists;
using SignatureParameters;
using ParameterDeclarations;
using ModelTypes;
using GeneratedParameters;
using Syntax;
using Context;
using MemberContexts;
using Startup;
using ObsoleteTypeChecks;
using AttributeEmission;
using ArrayTypeProxies;
using StructuralComparers;
using Data.Options;
using Blocks;
using ExpressionModel;
using Messages;
using CompilationContexts;
using Calls;
using Wrappers;
namespace Signatures {
	public partial class MethodSignature : ContextHandle {
		public static readonly MethodSignature Empty;
		public static readonly MethodSignature Unset;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodSignature CreateSingle(object a, object b)
		{
		// The single argument goes into an Argument array, which is then handed to the constructor
		// as a TypeReference array.
		return new MethodSignature((TypeReference[]) new Argument[]{(Argument)a}, new TypeInfo[]{(TypeInfo)b});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodSignature FromArrays(object a, object b)
		{
		return new MethodSignature((TypeReference[])a, (TypeInfo[])b);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodSignature BuildSignature(object a, object b, object c)
		{
		ContextHandle source=(ContextHandle)a;
		// Puts b and c at position 0 and moves every existing parameter up by one. SetIndex
		// changes the source's own Argument objects, so the source list no longer has correct
		// indexes afterwards.
		TypeInfo[]types=new TypeInfo[source.GetCount()+1];
		types[0]=(TypeInfo)c;
		Array.Copy(source.GetTypes(),0,types,1,source.GetCount());
		Argument[]localArray=new Argument[types.Length];
		localArray[0]=(Argument)b;
		for(int i=0;i<source.GetCount();i++)
		{
		Argument new_member=((MethodSignature)a)[i];
		localArray[i + 1] = new_member;
		new_member.SetIndex(i+1);
		}
		return FromArrays(localArray, types);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ContextHandle CreateFromTypes(params TypeInfo[] types)
		{
		ArgumentInfo[]test=new ArgumentInfo[types.Length];
		for(int i=0;i<test.Length;i++)
		{
		// Each slot gets a placeholder with no name or expression, so the result carries only
		// types.
		test[i]=new ArgumentInfo(null, default(Argument.BindingKind), null);
		}
		TypeReference[]ctorInfo=test;
		return new MethodSignature(ctorInfo, types);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodSignature CreateFromParameter(object a, SourceLocation b)
		{
		TypeReference[]ctorInfo=new Argument[]{new Argument((ExpressionNode)a, StringTable.GetString(51178), Argument.BindingKind.NONE, null, b)};
		// Types is left null, so TryBindModifiers resolves it later from the argument.
		return new MethodSignature(ctorInfo, (TypeInfo[])null);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitParameterTypes(VisitContext a)
		{
		TypeReference[]getMembers=Parameters;
		for(int i=0;i<getMembers.Length;i++)
		{
		Argument getMember=(Argument)getMembers[i];
		// Parameters whose type has not been resolved are skipped and emit nothing.
		if(getMember.GetTypeInfo()!=null)
		ValueWriter.EmitType(a, getMember.Type, getMember.GetTypeInfo().GetRuntimeType());
		}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CompareSignatures(object a, object b)
		{
		ContextHandle first=(ContextHandle)a;
		ContextHandle second=(ContextHandle)b;
		int num=0;
		// Walks by first's count and indexes second the same way, so second must have at least as
		// many entries.
		for(int i=0;i<first.GetCount();i++)
		{
		TypeInfo firstType=first.GetTypes()[i];
		TypeInfo secondType=second.GetTypes()[i];
		if(ArrayEquality.DeepComparer.DeepEquals(firstType, secondType))
		{
		// The types are equal, so bit 1 is set only when the modifier bits under mask 6 differ.
		if(((byte)first.GetParameters()[i].GetModifiers() & 6) != ((byte)second.GetParameters()[i].GetModifiers() & 6))
		num|=1;
		continue;
		}
		ArrayTypeProxy firstArray=firstType as ArrayTypeProxy;
		if(firstArray==null)
		return 0;
		ArrayTypeProxy secondArray=secondType as ArrayTypeProxy;
		if(secondArray==null)
		return 0;
		// If either array type wraps another array, bit 2 is set and the element types are not
		// compared further.
		if(firstArray.Inner() is ArrayTypeProxy || secondArray.Inner() is ArrayTypeProxy)
		{
		num|=2;
		continue;
		}
		// Example: int[] against int[,] has different ranks and equal element types, so it adds
		// bit 1. Equal ranks or different element types return 0.
		if(firstArray.GetRank()==secondArray.GetRank() || !ArrayEquality.DeepComparer.DeepEquals(firstArray.Inner(), secondArray.Inner()))
		return 0;
		num|=1;
		}
		return num;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodSignature CreateWithModifier(object a, object b, bool c, object localBuilderArray, object interfaceTypes)
		{
		return CreateWithArguments(a, b, c, new Argument[]{(Argument)localBuilderArray}, new TypeInfo[]{(TypeInfo)interfaceTypes});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodSignature CreateWithArguments(object a, object b, bool c, object localBuilderArray, object interfaceTypes)
		{
		ContextHandle source=(ContextHandle)b;
		// Example: a source with 2 parameters plus 1 added argument gives 3 slots, and the added
		// argument lands at index 2.
		Argument[]localArray=new Argument[source.GetCount()+((Array)localBuilderArray).Length];
		source.GetParameters().CopyTo(localArray, 0);
		TypeInfo[]types;
		if(source.Types==null)
		{
		types=null;
		}
		else
		{
		types=new TypeInfo[localArray.Length];
		source.GetTypes().CopyTo(types, 0);
		}
		int i=source.GetCount();
		int num=0;
		Argument[]added=(Argument[])localBuilderArray;
		for(int j=0;j<added.Length;j++)
		{
		Argument argument=added[j];
		int l=0;
		while(l<i)
		{
		if(argument.GetName()==localArray[l].GetName())
		{
		// An error is reported only when c is set and the clash is with a parameter of the source;
		// a clash with an earlier added argument is renamed without a report.
		if(c && l<source.GetCount())
		((Binder)a).GetReport().Error(316, ((MethodSignature)b)[l].GetLocation(), StringTable.GetString(159086), argument.GetName());
		argument.SetName(StringTable.GetString(56448) + argument.GetName());
		// l is not advanced, so the new name is checked again against the same entry.
		continue;
		}
		l++;
		}
		localArray[i]=argument;
		if(types!=null)
		types[i]=(TypeInfo)((object[])interfaceTypes)[num++];
		i++;
		}
		TypeReference[]ctorInfo=localArray;
		// The label of the source list is carried over to the new list.
		return new MethodSignature(ctorInfo, types){Label = source.Label};
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResolveMembers(MemberModel.CacheBackend a)
		{
		for(int i=0;i<Parameters.Length;i++)
		{
		string text=Parameters[i].GetName();
		// Every later parameter with the same name is marked once for each earlier match. With
		// three parameters named x, index 1 is marked once and index 2 twice.
		for(int num2=i+1;num2<Parameters.Length;num2++)
		{
		if(Parameters[num2].GetName()==text)
		this[num2].MarkDuplicate(a.GetBinder().GetReport());
		}
		}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryBindModifiers(VisitContext a)
		{
		if(Types!=null)
		return true;
		// Types is assigned before resolving, so later calls return true right away, even if this
		// pass failed. Entries that could not be resolved stay null.
		Types=new TypeInfo[GetCount()];
		bool flag=true;
		for(int i=0;i<GetParameters().Length;i++)
		{
		TypeInfo typeInfo=this[i].Resolve(a, i);
		if(typeInfo!=null)
		Types[i]=typeInfo;
		else
		flag=false;
		}
		return flag;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyAttributes(MemberModel.CacheBackend a)
		{
		OptionSet options=null;
		for(int i=0;i<Parameters.Length;i++)
		{
		Argument argument=(Argument)Parameters[i];
		if(argument.Type!=null)
		argument.Type.Execute(a, argument.GetLocation());
		if(!argument.RequiresOptions() && argument.GetAttributes()==null)
		continue;
		// A single OptionSet is created lazily and shared by every argument that needs options or
		// has attributes.
		if(options==null)
		options=new OptionSet(a);
		argument.ApplyAttributes(options);
		}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineParameters(VisitContext a, System.Reflection.MethodBase A_1)
		{
		if(GetCount()==0)
		return;
		MethodBuilder mb=A_1 as MethodBuilder;
		ConstructorBuilder cb=A_1 as ConstructorBuilder;
		AttributeRegistry registry=a.GetCursor().GetRegistry();
		for(int num=0;num<GetCount();num++)
		{
		// Reflection.Emit numbers parameters from 1, because position 0 is the return value. At
		// most one of mb and cb is non-null.
		this[num].DefineParameter(mb, cb, num+1, registry);
		}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitAll(VisitContext a)
		{
		TypeReference[]getMembers=GetParameters();
		for(int i=0;i<getMembers.Length;i++)
		{
		((Argument)getMembers[i]).Visit(a);
		}
		}
		public Argument this[int a] {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{
				return (Argument)Parameters[a];
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Expression2 BindArguments(Visitation.EmitContext A_0, SourceLocation A_1)
		{
		CompiledBlock block=new CompiledBlock(GetCount(), A_1);
		TypeReference[]getMembers=GetParameters();
		for(int i=0;i<getMembers.Length;i++)
		{
		Argument argument=(Argument)getMembers[i];
		ValueWrapper value=new ValueWrapper(argument.CreateValue(A_0), SourceLocation.None);
		if(value.CanApply(A_0))
		{
		// The target is stored only when the value resolves, but it is added to the block in every
		// case.
		A_0.Reference.AddChild(new LocalAccess.Store(argument.GetTarget()));
		A_0.Reference.AddChild(value);
		}
		block.Add(argument.GetTarget());
		}
		return new CallNode((ExpressionNode)Argument.CreateInstanceExpression(A_0, A_1), block, A_1);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodSignature CloneDeep()
		{
		// MemberwiseClone is shallow, so Types and Label stay shared; only Parameters is rebuilt
		// from cloned arguments.
		MethodSignature test=(MethodSignature)MemberwiseClone();
		test.Parameters=new TypeReference[Parameters.Length];
		for(int num=0;num<GetCount();num++)
		{
		test.Parameters[num]=this[num].Clone();
		}
		return test;
		}
		static MethodSignature()
		{
		// Initialization has to run before the two instances are built. Empty and Unset are
		// distinct objects, so reference comparison tells them apart.
		Initializer.Initialize();
		Empty=new MethodSignature();
		Unset=new MethodSignature();
		}
	}
}
