/*
 * Parser actions for a stack-driven grammar: each method reads values just reduced onto
 * operandStack, counting down from stackTop, and then reports a diagnostic, builds an emitter or
 * binding scope under currentScope, or leaves a value in result. Scope nesting is held in
 * currentScope and mirrored into Owner. EmitMemberAccess pushes a child BindingScope and
 * AdvanceScope pops back to its Parent, so the two must be paired. Item lists grow through
 * WrapListResult and AppendListResult before being passed to MetadataBuilder.Register or
 * ReleaseItems.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TypeContainers;
using App.Trees;
using LocatedNames;
using MemberNames;
using EmitterCore;
using FallbackEmit;
using ItemEmit;
using ItemRegistry;
using LocalEmit;
using NameExpressions;
using TypeReferenceEmit;
using Hashing;
using TypeReference = Syntax.ExpressionNode;
using AccessModes;
using BinaryNodes;

namespace Scripting.Runtime
{
	internal partial class StackMachine
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitReleaseValue()
		{
			// A null slot means no items were collected, so there is nothing to report or release.
			if (operandStack[stackTop] == null)
			{
				return;
			}
			ItemCollection items = (ItemCollection)operandStack[stackTop];
			// Only the first item's location is used, so a non-null collection here needs at least
			// one item; the items are still released after the report.
			diagnostics.Report(1730, items.Items[0].GetLocation(), Messages.StringTable.Get(45248));
			currentScope.ReleaseItems(items);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitForEachArguments()
		{
			// A null collection skips the name checks but is still passed to Register below.
			ItemCollection items = (ItemCollection)operandStack[stackTop];
			if (items != null)
			{
				foreach (EmitSupport.EmitContext context in items.Items)
				{
					// Names matching either of the two accepted entries pass; of the remaining
					// contexts, only unnamed ones are reported.
					if (context.Name == Messages.StringTable.Get(10640) || context.Name == Messages.StringTable.Get(19116))
					{
						continue;
					}
					if (context.Name == null)
					{
						diagnostics.Report(-1671, context.GetLocation(), Messages.StringTable.Get(45478));
					}
				}
			}
			MetadataBuilder.Register(items, currentScope);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitCallCheck()
		{
			// Any depth other than 359 takes the generic ReportError path, and only 359 gets this
			// diagnostic.
			if (depth != 359)
			{
				ReportError(depth);
				return;
			}
			diagnostics.Report(439, tokenSource.CurrentLocation(), Messages.StringTable.Get(45590));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitBinaryOperation()
		{
			// Stack layout: stackTop-3 is the target, stackTop-2 a keyword spec that must match,
			// and stackTop-1 the name spec.
			ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 2];
			if (spec.Value != Messages.StringTable.Get(45712))
			{
				ReportMismatch(spec.GetLocation(), Messages.StringTable.Get(45726));
				// On a keyword mismatch, no emitter is added.
				return;
			}
			// In Strict mode the construct is reported but still emitted.
			if (accessMode == AccessMode.Strict)
			{
				ReportUnsupported(spec.GetLocation(), Messages.StringTable.Get(45762));
			}
			spec = (ArgumentSpec)operandStack[stackTop - 1];
			// A reserved name is checked and reported, and emission still continues.
			if (spec.Value == BinaryNode.OperatorText)
			{
				TreeNode.CheckReserved(diagnostics, spec.GetLocation());
			}
			LocalSignatureEmitter emitter = new LocalSignatureEmitter(new SourceSpan(spec.Value, spec.GetLocation()), ResolveTarget(operandStack[stackTop - 3]));
			currentScope.AddEmitter(emitter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FlushIfDeferred()
		{
			// The lexer write mode is reset only when isCached is set. FlushDeferredWrites below
			// does the same.
			if (isCached)
			{
				GetLexer().SetScope(WriteMode.None);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitNewObject()
		{
			MemberEmitterBase emitter;
			// A null at stackTop-2 selects a TypeReferenceEmitter. A non-null value selects an
			// ItemEmitter and is reported first when accessMode's numeric value is 5 or less.
			if (operandStack[stackTop - 2] == null)
			{
				emitter = new TypeReferenceEmitter((TypeReference)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 3]));
			}
			else
			{
				if ((int)accessMode <= 5)
				{
					ReportUnsupported(ResolveTarget(operandStack[stackTop - 2]), Messages.StringTable.Get(45794));
				}
				emitter = new ItemEmitter((TypeReference)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 3]));
			}
			currentScope.AddMember(emitter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitObjectInitializer()
		{
			ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop - 3];
			// This level-2 report fires only outside Strict mode and only for the one matching
			// keyword.
			if (accessMode != AccessMode.Strict && spec.Value == Messages.StringTable.Get(6600))
			{
				diagnostics.ReportWithLevel(440, 2, spec.GetLocation(), Messages.StringTable.Get(45822));
			}
			// A non-null value at stackTop-4 is reported, but the emitter is still built from
			// slots -3, -1 and -5.
			if (operandStack[stackTop - 4] != null)
			{
				diagnostics.Report(8085, ResolveTarget(operandStack[stackTop - 4]), Messages.StringTable.Get(46044));
			}
			FallbackEmitter emitter = new FallbackEmitter(new SourceSpan(spec.Value, spec.GetLocation()), (TypeReference)operandStack[stackTop - 1], ResolveTarget(operandStack[stackTop - 5]));
			currentScope.AddEmitter(emitter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResetResult()
		{
			// Reporting and then nulling result gives the parser null for this reduction.
			// ClearResult does the same.
			ReportError(depth);
			result = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitMemberAccess()
		{
			ItemCollection items = (ItemCollection)operandStack[stackTop - 2];
			CacheOptions options = (CacheOptions)operandStack[stackTop];
			if (items != null)
			{
				// Items are valid only if the scope has no declarations yet, is the same object as
				// encodingOptions, and every name is one of the two accepted entries.
				bool valid = !currentScope.HasDeclarations && (object)currentScope == (object)encodingOptions;
				if (valid)
				{
					foreach (EmitSupport.EmitContext context in items.Items)
					{
						if (context.Name != Messages.StringTable.Get(10640) && context.Name != Messages.StringTable.Get(19116))
						{
							valid = false;
							break;
						}
					}
				}
				if (!valid)
				{
					// This is reported once at the options location, not once per item.
					diagnostics.Report(1671, options.Location, Messages.StringTable.Get(46170));
				}
			}
			MetadataBuilder.Register(items, currentScope);
			// The child scope becomes both current and Owner, so later declarations land inside it
			// until AdvanceScope.
			Hosting.BindingScope scope = new Hosting.BindingScope(options, currentScope);
			currentScope.AddChild(scope);
			Owner = currentScope = scope;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FlushDeferredWrites()
		{
			if (isCached)
			{
				GetLexer().SetScope(WriteMode.None);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AdvanceScope()
		{
			// Pops one level and undoes one push made by EmitMemberAccess.
			Owner = currentScope = currentScope.Parent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitStoreLocal()
		{
			// After reporting, a child scope is still added, but unlike EmitMemberAccess it is not
			// made current.
			diagnostics.ReportWithArgument(1514, tokenSource.CurrentLocation(), Messages.StringTable.Get(46292), GetMessageName(depth));
			Hosting.BindingScope scope = new Hosting.BindingScope((CacheOptions)operandStack[stackTop], currentScope);
			currentScope.AddChild(scope);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ClearResult()
		{
			ReportError(depth);
			result = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StoreValueResult()
		{
			ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop];
			result = new CacheOptions(spec.Value, spec.GetLocation());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StoreIndexedResult()
		{
			ArgumentSpec spec = (ArgumentSpec)operandStack[stackTop];
			// The new CacheOptions is chained onto the CacheOptions two slots down, so each step
			// extends the earlier value.
			result = new CacheOptions((CacheOptions)operandStack[stackTop - 2], spec.Value, spec.GetLocation());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StoreDefaultResult()
		{
			ReportError(depth);
			// Storing a CacheOptions after the report means later casts of result still get a
			// non-null value.
			result = new CacheOptions(Messages.StringTable.Get(46388), tokenSource.CurrentLocation());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeclareArrayType()
		{
			if (operandStack[stackTop] != null)
			{
				ArrayType arrayType = (ArrayType)operandStack[stackTop];
				// A PROTECTED or PRIVATE modifier is reported, but the items are still synced.
				if ((arrayType.GetModifiers() & (ModifierFlags.ModifierFlags.PROTECTED | ModifierFlags.ModifierFlags.PRIVATE)) != 0)
				{
					diagnostics.Report(1527, arrayType.GetLocation(), Messages.StringTable.Get(46410));
				}
				if (arrayType.GetItems() != null)
				{
					// The flag is evaluated before HasDeclarations is set below, so the first
					// declaration still sees an empty scope.
					arrayType.GetItems().SyncEntries(arrayType, currentScope, !currentScope.HasDeclarations && (object)currentScope == (object)encodingOptions);
				}
			}
			// This is set even for a null slot, so later checks in this scope see a declaration.
			currentScope.HasDeclarations = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitScopeExit()
		{
			currentScope.ReleaseItems((ItemCollection)operandStack[stackTop - 1]);
			diagnostics.Report(1518, tokenSource.CurrentLocation(), Messages.StringTable.Get(46638));
			// Pushing the brace back lets the enclosing rule read it again and close the block.
			tokenSource.UnreadChar('}');
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WrapListResult()
		{
			List<EmitSupport.EmitContext> contexts = (List<EmitSupport.EmitContext>)operandStack[stackTop];
			result = new ItemCollection(contexts);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendListResult()
		{
			// If the slot holds no ItemCollection, a new collection is started from contexts. For
			// example, an existing [a] plus [b, c] becomes [a, b, c] in the same object.
			ItemCollection collection = operandStack[stackTop - 1] as ItemCollection;
			List<EmitSupport.EmitContext> contexts = (List<EmitSupport.EmitContext>)operandStack[stackTop];
			if (collection == null)
			{
				collection = new ItemCollection(contexts);
			}
			else if (contexts != null)
			{
				collection.AddRange(contexts);
			}
			result = collection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnableContextFlag()
		{
			// DisableContextFlag turns this flag off again and passes the top value through as
			// result.
			tokenSource.IsNumber = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DisableContextFlag()
		{
			tokenSource.IsNumber = false;
			result = operandStack[stackTop];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmitNamedCall()
		{
			// label stays set for later steps, but only the two accepted names mark a label in the
			// lexer.
			label = (string)operandStack[stackTop - 1];
			if (label == Messages.StringTable.Get(10640) || label == Messages.StringTable.Get(19116))
			{
				GetLexer().MarkLabel();
			}
		}
	}
}
