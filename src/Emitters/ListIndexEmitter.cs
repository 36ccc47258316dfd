/*
 * Resolves and emits two kinds of expression node. ListIndexEmitter resolves its context type and
 * checks each named entry in turn. For each entry it looks up the member, rejects anything that is
 * not a writable property accessor, and stores a rewritten assignment in the children array. When
 * emitting, it prepares its shared binder and then emits those children in order. BoxingRewriter
 * turns an operand and a target type into a resolved node, a default value, a conversion or an
 * error, and emits isinst, plus unbox.any where the target needs it.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using App.Visitors;
using Arguments;
using Binding;
using Bindings;
using BindingSupport;
using Calls;
using CodeGen;
using MemberExpressions;
using Compilation;
using Components;
using Constants;
using Context;
using Data.Options;
using Descriptors;
using ModelTypes;
using Expressions.Wrapping;
using Matching;
using Messages;
using NameExpressions;
using Nodes.Composite;
using Nodes.Sequence;
using Nodes.Visiting;
using ObjectFactories;
using PropertyBinding;
using EmptyInitializers;
using InexactMatching; using ArgumentWrappers;
using Symbols;
using ExpressionModel;
using TypeAnalysis;
using TypeResolution;
using ILWriting;

namespace Emitters
{
  internal class ListIndexEmitter : CompositeNodeBase
  {
    /// <summary>
    /// Created fresh on every RewriteNode from the resolved type, handed to every member target,
    /// and prepared once before any child is emitted.
    /// </summary>
    private Binder binder;
    private List<SymbolEntry> items;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ListIndexEmitter(Syntax.ExpressionNode a, List<SymbolEntry> b, SourceLocation c)
      : base(a, c)
    {
      SetItems(b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<SymbolEntry> Items()
    {
      return items;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetItems(List<SymbolEntry> value)
    {
      items = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Expression2 RewriteNode(OptionSet options)
    {
      resolvedType = Context().Resolve(options, false);
      if (resolvedType == null)
        return null;

      // The array has one slot per entry; the slot of an entry skipped by an error below is never
      // filled.
      children = new Expression2[Items().Count];
      binder = new Binder(resolvedType);

      // Errors are reported per entry and the loop keeps going, so one call reports every bad
      // member and the node still ends up Resolved.
      for (int index = 0; index < Items().Count; index++)
      {
        SymbolEntry entry = Items()[index];
        Expression2 member = Expression2.FindMember(options, false, resolvedType, entry.Name(), 0, Expression2.ExpressionFlags.Instance, location);
        if (member == null)
        {
          // The retry passes true; when it finds a member, the wrong-case report is issued instead
          // of member-not-found.
          member = Expression2.FindMember(options, true, resolvedType, entry.Name(), 0, Expression2.ExpressionFlags.Instance, location);
          if (member != null)
            Expression2.ReportWrongCase(options, member.GetName(), location);
          else
            Expression2.ReportMemberNotFound(options, GetLocation(), Type, entry.Name());
          continue;
        }

        PropertyAccessor accessor = member as PropertyAccessor;
        // Only property accessors pass here, and a member that is also a ComponentBase is rejected
        // with the same error -2001.
        if (accessor == null || member is ComponentBase)
        {
          options.GetSiblingCursor().ReportError(-2001, entry.Location(), StringTable.Get(105796), entry.Name());
          continue;
        }

        if (!accessor.GetMemberInfo().IsWritable())
        {
          options.GetSiblingCursor().ReportError(-2002, entry.Location(), StringTable.Get(105870), accessor.GetTypeName());
          continue;
        }

        // The value is rewritten only after the member checks pass, so values of rejected entries
        // are never visited.
        Expression2 value = entry.Value().Rewrite(options);
        if (value == null)
          continue;

        // All targets share the node's binder, which is what EmitChildren prepares before they
        // emit.
        Comparer target = (Comparer)(object)member;
        target.Binder = binder;
        children[index] = CreateAssignment(options, value, target);
      }

      emitState = EmitState.Resolved;
      return this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Expression2 CreateAssignment(
      object context,
      object value,
      object target)
    {
      // A value that is a ConstantSource becomes an OperandBase of its type and no assignment is
      // built; otherwise target and value form an assignment at the value's location, rewritten with
      // the same options.
      if (value is ConstantSource)
        return new OperandBase(((Expression2)value).Type);
      else
        return new Indexing.IndexNode((Expression2)target, (Expression2)value, ((Expression2)value).GetLocation()).Rewrite((OptionSet)context);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void EmitChildren(ILWriter writer, Label label, bool resolveInstruction)
    {
      // Prepare has to run before the base loop emits any assignment that uses this binder.
      binder.Prepare(writer);
      base.EmitChildren(writer, label, resolveInstruction);
    }
  }
}

namespace Symbols
{
  /// <summary>
  /// Setters are private, so callers can only read the name, value expression and location of an
  /// entry.
  /// </summary>
  internal class SymbolEntry
  {
    private string name;
    private Expression2 value;
    private SourceLocation location;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string Name()
    {
      return this.name;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetName(string value)
    {
      this.name = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Expression2 Value()
    {
      return this.value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetValue(Expression2 value)
    {
      this.value = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SourceLocation Location()
    {
      return this.location;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetLocation(SourceLocation value)
    {
      this.location = value;
    }

      /// <summary>
      /// The entry name = value, the name written at location.
      /// </summary>
      public SymbolEntry(string name, Expression2 value, SourceLocation location)
      {
        SetName(name);
        SetValue(value);
        SetLocation(location);
      }
  }
}

namespace Nodes.Composite
{
  internal abstract class CompositeNodeBase : VisitorBase
  {
    /// <summary>
    /// Stays null until a subclass fills it during rewriting, in which case EmitChildren emits
    /// nothing.
    /// </summary>
    protected Expression2[] children;
    private Syntax.ExpressionNode context;

    protected CompositeNodeBase(Syntax.ExpressionNode context, SourceLocation location) { SetContext(context); this.location = location; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Syntax.ExpressionNode Context()
    {
      return context;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetContext(Syntax.ExpressionNode value)
    {
      context = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Emit(ILWriter writer)
    {
      // Every direct Emit call gets a newly defined label and resolveInstruction false.
      EmitChildren(writer, writer.DefineLabel(), false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void EmitChildren(ILWriter writer, Label label, bool resolveInstruction)
    {
      if (children != null)
      {
        Expression2[] second = children;
        for (int index = 0; index < second.Length; ++index)
        {
          var x = second[index];
          // Children always receive false, whatever value this call was given.
          x.EmitChildren(writer, label, false);
        }
      }
    }
  }
}

namespace Expressions.Boxing
{
  public class BoxingRewriter : DelegatingExpression
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BoxingRewriter(Expression2 operand, Expression2 typeExpression, SourceLocation sourceLocation)
      : base(operand, typeExpression, sourceLocation)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string NodeName()
    {
      return StringTable.Get(61374);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override Expression2 VisitCallSite(OptionSet options)
    {
      // Visit does not keep the cast node: it rebuilds the operand and the target type as a
      // two-argument list for a named call.
      NodeList arguments = NodeList.Create(options, null, new Expression2[2]
      {
        inner.VisitCallSite(options),
        new ArgumentWrapper(parentType, location)
      });
      return BuildCall(options, StringTable.Get(105952), arguments);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Emit(ILWriter writer)
    {
      inner.Emit(writer);
      // isinst leaves either a reference or null; for finalized or constructed targets, unbox.any
      // then turns that reference into the target type's value form.
      writer.Emit(OpCodes.Isinst, resolvedType);
      if (TypeHelpers.IsFinalized(resolvedType) || resolvedType.IsConstructed())
        writer.Emit(OpCodes.Unbox_Any, resolvedType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Expression2 RewriteNode(OptionSet options)
    {
      if (ResolveOperand(options) == null)
        return null;

      resolvedType = parentType;
      emitState = EmitState.Resolved;
      TypeInfo sourceType = inner.Type;

      // A sequence operand whose type contains a match only raises warning 8307, and the node is
      // kept with the Septenary type.
      if (inner is SequenceNode && SequenceNode.ContainsMatch(sourceType))
      {
        options.GetSiblingCursor().ReportWarning(8307, inner.GetLocation(), StringTable.Get(105968));
        resolvedType = TypeDescriptor.Septenary;
        return this;
      }

      if (resolvedType == null)
      {
        resolvedType = TypeDescriptor.Septenary;
        return this;
      }

      // A target that allows no null and is not constructed is rejected: error 413 when it is
      // finalized, otherwise error 77.
      if (!TypeInfo.AllowsNull(resolvedType) && !resolvedType.IsConstructed())
      {
        if (TypeHelpers.IsFinalized(resolvedType))
          options.GetSiblingCursor().ReportError(413, location, StringTable.Get(106146), parentType.ToDisplayString());
        else
          options.GetSiblingCursor().ReportError(77, location, StringTable.Get(106410), resolvedType.ToDisplayString());
        return null;
      }

      // Example: a null literal cast to a constructed type becomes a default-value node, and no
      // cast is emitted.
      if (inner.IsNullLiteral() && resolvedType.IsConstructed())
        return NodeFactory.CreateDefault(options, this);

      // An operand of object type code is kept as it is, and the isinst emitted at runtime does
      // the whole check.
      if (sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Object)
        return this;

      // A known conversion from the operand to the target wins over the runtime check: it is bound
      // to the target type, wrapped with this node and rewritten again.
      Expression2 conversion = ExpressionBuilder.Resolve(options, inner, resolvedType, location);
      if (conversion != null)
      {
        conversion = BindingFactory.Create(conversion, resolvedType);
        return ObjectFactory.Create(conversion, this).Rewrite(options);
      }

      if (ExpressionBuilder.AreEquivalent(sourceType, resolvedType))
      {
        // With equivalent types, only a finalized source gets wrapped as an InexactMatch;
        // otherwise the operand stays as it is.
        if (TypeHelpers.IsFinalized(sourceType))
          inner = new InexactMatch(inner, sourceType);
        return this;
      }

      // If either side is an open type, the compile-time check is skipped, and the operand is
      // wrapped and left to the runtime test.
      if (ConstructedType.IsOpenType(sourceType) || ConstructedType.IsOpenType(resolvedType))
      {
        inner = new InexactMatch(inner, sourceType);
        return this;
      }

      // No error 39 is raised when the source is already Septenary, the type the fallback paths
      // above assign.
      if (!ReferenceEquals(sourceType, TypeDescriptor.Septenary))
        options.GetSiblingCursor().ReportTypeError(39, location, StringTable.Get(106552), sourceType.ToDisplayString(), resolvedType.ToDisplayString());
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object Accept(NodeVisitor visitor)
    {
      return visitor.Visit(this);
    }
  }
}

namespace Nodes.Visiting
{
  /// <summary>
  /// Adds no members of its own; composite nodes reach Expression2 through this base.
  /// </summary>
  internal abstract class VisitorBase : Expression2
  {
  }
}
