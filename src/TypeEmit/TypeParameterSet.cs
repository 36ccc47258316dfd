/*
 * Holds an ordered list of type-parameter nodes and turns them into types for emission. Create
 * must run first: it builds argumentTypes from the parameters. BindGenericParameters then pairs
 * each parameter with a GenericTypeParameterBuilder chosen through its type. CheckConstraints and
 * EmitMembers compare the parameters by position with another set and report each mismatch, and
 * Finish passes over every parameter.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Text;
using System.Linq;
using TypeParameterDeclarations;
using ModelTypes;
using TreeModel;
using TypeContainers;
using GeneratedMethods;
using Emit.Generated;
using MemberKinds;
using Messages;

namespace TypeEmit
{
	public partial class TypeParameterSet
	{
		/// <summary>
		/// Order matters, because position c is matched against position c of the inherited or base
		/// set.
		/// </summary>
		private List<CallNode> parameters;

		private TreeNode[] argumentTypes;

		public int Count
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return parameters.Count;
			}
		}

		public TreeNode[] ArgumentTypes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return argumentTypes;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Add(CallNode tparam)
		{
			parameters.Add(tparam);
		}

		/// <summary>
		/// Appends the other set's nodes by reference; argumentTypes is not rebuilt, so Create must
		/// run again before binding.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Add(TypeParameterSet tparams)
		{
			parameters.AddRange(tparams.parameters);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Create(TypeInfo declaringType, int parentOffset, ArrayType parent)
		{
			argumentTypes = new TreeNode[Count];
			for (int i = 0; i < argumentTypes.Length; i++)
			{
				CallNode parameter = parameters[i];
				parameter.Create(declaringType, parent);
				argumentTypes[i] = parameter.Type;
				// Each type receives its index shifted by parentOffset: with parentOffset 2, three
				// parameters pass 2, 3 and 4.
				argumentTypes[i].VXroRmk60F(i + parentOffset);
				if (parameter.GetVariance() == 0)
				{
					continue;
				}
				// A nonzero GetVariance result passes without a message only when the declaring
				// type is an interface or a delegate; otherwise message 1960 is reported and the
				// loop goes on.
				if (declaringType != null && (declaringType.EXT02dbFP2 == TypeKind.Interface || declaringType.EXT02dbFP2 == TypeKind.Delegate))
				{
					continue;
				}
				parent.FindModule().O2unWMou62().t754Bqt9pBo(1960, parameter.irVa6s446EH(), StringTable.XXj41KveaYT(131134));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void BindGenericParameters(GenericTypeParameterBuilder[] builders)
		{
			for (int i = 0; i < argumentTypes.Length; i++)
			{
				// The builder index comes from the argument type rather than from i, and
				// argumentTypes is null until Create has run.
				parameters[i].SetBuilder(builders[argumentTypes[i].sCyockryal()]);
			}
		}

		public CallNode this[int a]
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return parameters[a];
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				parameters[a] = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CallNode FindByName(string name)
		{
			foreach (CallNode item in parameters)
			{
				// Matches on ToString, as GetNames does, while FormatNames uses GetName; the first
				// match wins, and null means there is none.
				if (item.ToString() == name)
				{
					return item;
				}
			}
			return null;
		}

		public CallNode FindPage(string name)
		{
			return FindByName(name);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string[] GetNames()
		{
			return parameters.Select(item => item.ToString()).ToArray();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string FormatNames()
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < Count; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(',');
				}
				CallNode parameter = parameters[i];
				if (parameter != null)
				{
					stringBuilder.Append(parameter.GetName());
				}
			}
			return stringBuilder.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CheckConstraints(MethodBody a)
		{
			TypeParameterSet inherited = a.NraaoRYj7Nw();
			for (int c = 0; c < Count; c++)
			{
				CallNode own = parameters[c];
				// Indexed by position, so the inherited set needs at least Count parameters.
				CallNode other = inherited[c];
				bool ownConstrained = own.qRpoVHnTpV() != null;
				bool otherConstrained = other.qRpoVHnTpV() != null;
				// A pair is accepted when neither side is constrained, or when both are and their
				// types are equal by EqualsNode; a constraint on only one side fails.
				if (ownConstrained == otherConstrained && (!ownConstrained || own.Type.EqualsNode(other.Type)))
				{
					continue;
				}
				a.FindModule().O2unWMou62().ReportUncodedError(this[c].GetDeclaration().irVa6s446EH(), "No deeded parameter named");
				// Each mismatch yields two messages; the second, 761, names the method and the
				// inherited parameter.
				a.FindModule().O2unWMou62().h494BMUOpMm(761, a.irVa6s446EH(), StringTable.XXj41KveaYT(131278), a.GetName(), inherited[c].GetName());
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void EmitMembers(ProxyTypeBase a)
		{
			TypeParameterSet baseParameters = a.GetDeclaredName().P9a8uqBte9;
			for (int c = 0; c < Count; c++)
			{
				CallNode parameter = parameters[c];
				// A true result skips the parameter; otherwise two messages follow, and the
				// second, 265, names this type and the parameter.
				if (parameter.AgreesWithInherited(a, baseParameters[c]))
				{
					continue;
				}
				a.FindModule().O2unWMou62().d674BBhS6IS(this[c].GetDeclaration());
				a.FindModule().O2unWMou62()
					.h494BMUOpMm(265, a.irVa6s446EH(), StringTable.XXj41KveaYT(131464), a.GetName(), parameter.GetName());
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Finish()
		{
			foreach (CallNode item in parameters)
			{
				item.ANvolrDrEW();
			}
		}
	}
}
