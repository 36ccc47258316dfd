/*
 * Compiles an assignment that unpacks a tuple-typed source into several targets, given either as
 * existing expressions or as newly declared variable bindings. BuildInstructions resolves the
 * source, checks that the value from Flags() matches the target count, and turns each target into
 * an IndexNode that pairs it with the matching element. For a non-literal source,
 * it first stores the value in a temporary and reads elements from it. ApplyBlocks and WriteTo
 * then walk the same source and target lists in order, and null bindings are skipped throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection.Emit;
using System.Runtime;
using System.Runtime.CompilerServices;
using App.Traversal;
using Data.Options;
using Descriptors;
using Emit.Operands.Nulls;
using Handlers;
using Nodes.Sequence;
using Syntax;
using TypeCheckSamples;
using ILWriting;
using BindingNodes;
using Arguments;
using ConditionalNodes;
using Indexing;
using ExpressionModel;
using MemberTables;
using MemberFilters;
using BindingMode = Bindings.BindingMode;
namespace TupleDeconstruction
{
  internal class NodeRewriter : StatementExpressions.BaseHandler, Abstractions.IStateTracked
  {
    /// <summary>
    /// Expression being split. It is replaced by a ConnectionReleaseHandler wrapper when a
    /// temporary is needed.
    /// </summary>
    private ExpressionModel.Expression2 source;
    /// <summary>
    /// Targets in element order. In the binding form this starts null and is filled by
    /// BuildInstructions.
    /// </summary>
    private List<ExpressionModel.Expression2> targets;
    /// <summary>
    /// Set only by the binding constructor. Entries are nulled for variables whose type is Unknown.
    /// </summary>
    private List<BindingGroup> bindings;
    /// <summary>
    /// Reference to the temporary holding the source. It stays null unless BuildInstructions
    /// creates one.
    /// </summary>
    private ExpressionModel.Expression2 instance;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public NodeRewriter(List<ExpressionModel.Expression2> a, ExpressionModel.Expression2 b, Context.SourceLocation c)
      : base()
    {
      // Target form: each target is an existing expression, and bindings stays null.
      source = b;
      targets = a;
      location = c;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public NodeRewriter(
      List<BindingGroup> a,
      ExpressionModel.Expression2 b,
      Context.SourceLocation c)
      : base()
    {
      // Binding form: targets stays null until BuildInstructions builds it from these bindings.
      source = b;
      bindings = a;
      location = c;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override ExpressionModel.Expression2 VisitCallSite(OptionSet a)
    {
      a.GetSiblingCursor().Error(832, location, Messages.StringTable.Get(14118));
      throw new NotImplementedException();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override ExpressionModel.Expression2 BuildInstructions(OptionSet a)
    {
      ExpressionModel.Expression2 resolved = source.Resolve(a);
      if (resolved == null)
        return null;
      // A source whose type passes IsKnown is rejected here, before any tuple checks run.
      if (TypeDescriptor.IsKnown(resolved.Type))
      {
        a.GetSiblingCursor().Error(8131, source.GetLocation(), Messages.StringTable.Get(197084));
        return null;
      }
      ModelTypes.TypeInfo sourceType = resolved.Type;
      if (sourceType.IsTuple())
      {
        int count;
        // Null targets means the binding form, so the count comes from bindings and an empty list
        // is created for filling.
        if (targets == null)
        {
          count = bindings.Count;
          targets = new List<ExpressionModel.Expression2>(count);
        }
        else
        {
          count = targets.Count;
        }
        // For example, Flags() returning 3 against two targets reports both numbers and stops
        // compilation of this node.
        if (sourceType.Flags() != count)
        {
          int arity = sourceType.Flags();
          a.GetSiblingCursor().ErrorArgs(8132, location, Messages.StringTable.Get(197248), arity.ToString(CultureInfo.InvariantCulture), count.ToString(CultureInfo.InvariantCulture));
          return null;
        }
        SequenceNode literal = resolved as SequenceNode;
        // Tuple literals supply their items directly. Other sources are stored once in a
        // temporary, so the source is evaluated only once.
        if (literal == null)
        {
          BindingNode temporary = BindingNode.CreateTemporary(source.Type, a.Reference, location, false);
          source = new ConnectionReleaseHandler(temporary.CreateReference(a, location), source, location);
          instance = temporary.CreateReference(a, location);
        }
        for (int index = 0; index < count; ++index)
        {
          ModelTypes.TypeInfo elementType = sourceType.TypeArguments()[index];
          if (bindings != null)
          {
            BindingNode variable = bindings[index].Target2();
            // An untyped variable still gets a NullOperand placeholder, so targets[index] stays
            // aligned with the element index.
            if ((object) variable.Type == (object) TypeDescriptor.Unknown)
            {
              bindings[index] = null;
              targets.Add(NullOperand.Shared);
              continue;
            }
            ExpressionNode typeExpression = bindings[index].Parent();
            targets.Add(new ArgumentBinding(variable, variable.DeclaredAt()));
            // A ChildWalker type expression takes the element's type. Any other type expression is
            // resolved as the declared type.
            if (typeExpression is ChildWalker)
            {
              if (TypeDescriptor.IsKnown(elementType))
              {
                a.GetSiblingCursor().ErrorArg(8130, GetLocation(), Messages.StringTable.Get(197382), variable.GetName());
                // After reporting the error, the variable gets Septenary in place of the rejected
                // element type.
                elementType = TypeDescriptor.Septenary;
              }
              variable.Type = elementType;
            }
            else
            {
              variable.Type = typeExpression.Resolve(a, false);
            }
            variable.PrepareAnalysis((Visitation.EmitContext) a);
          }
          ExpressionModel.Expression2 element;
          if (literal != null)
            element = literal.Items()[index].GetValue();
          else
            element = new ConditionalNode(instance, HeaderValues.HeaderValueSet.ElementName(index));
          // Pairs target and element, replacing the entry added above with the resolved result.
          targets[index] = new IndexNode(targets[index], element).Resolve(a);
        }
        // The node itself becomes the result, typed as the whole source tuple.
        state = EmitState.Value;
        type = resolved.Type;
        return this;
      }
      if (sourceType.TypeCode() == FieldDescriptor.FieldTypeCode.Dynamic)
      {
        a.GetSiblingCursor().Error(8133, location, Messages.StringTable.Get(197528));
        return null;
      }
      // Sources that are neither tuples nor dynamic are not handled and throw.
      throw new NotImplementedException(Messages.StringTable.Get(197600));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void WriteTo(ILWriter a)
    {
      // Emits the temporary's setup first, so element reads through instance see the stored value.
      if (instance != null)
        ((StatementExpressions.BaseHandler) source).ApplyBlocks(a);
      foreach (StatementExpressions.BaseHandler target in targets)
        target.WriteTo(a);
      // After every target is written, a new value of the tuple type is built with Newobj, using
      // the constructor that FindConstructor returns.
      ModelMethods.AttributeBuilderSource constructor = BindingContext.FindConstructor(type, FieldAccess.ForParameters(null), BindingMode.DeclaredOnly) as ModelMethods.AttributeBuilderSource;
      a.Emit(OpCodes.Newobj, constructor);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ApplyBlocks(ILWriter a)
    {
      if (bindings != null)
      {
        // Declares the locals of new variables before any target code uses them. Null entries are
        // skipped.
        foreach (BindingGroup binding in bindings)
        {
          if (binding != null)
            binding.Target2().DeclareLocal(a);
        }
      }
      if (instance != null)
        ((StatementExpressions.BaseHandler) source).ApplyBlocks(a);
      foreach (StatementExpressions.BaseHandler target in targets)
        target.ApplyBlocks(a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteToWithFlag(ILWriter a, bool b)
    {
      throw new NotImplementedException();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Prepare(
      ILWriter a,
      ExpressionModel.Expression2 b,
      bool c,
      bool e)
    {
      // Only the path with c false is supported, and it defers entirely to ApplyBlocks.
      if (c)
        throw new NotImplementedException();
      this.ApplyBlocks(a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Accept(FlowAnalysis.CanHandleContext a)
    {
      this.source.Accept(a);
      foreach (ExpressionModel.Expression2 target in targets)
        target.Accept(a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CollectNames(FlowAnalysis.CanHandleContext a)
    {
      // The target form declares no variables, so there is nothing to mark as assigned.
      if (bindings == null)
        return;
      foreach (BindingGroup binding in bindings)
      {
        if (binding != null)
          a.MarkAssigned(binding.Target2().Info, false);
      }
    }
  }
}
