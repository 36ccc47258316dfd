/*
 * The name a declaration is written with: the identifier, its type parameters, the interface it
 * explicitly implements and where it stands in the source. A qualified name keeps the part to its
 * left, so A.B.C is C with left part A.B.
 */
using Context;
using TypeEmit;
namespace MemberNames
{
	public class CacheOptions
	{
		public static readonly CacheOptions Empty = new CacheOptions(string.Empty);

		public readonly string Name;

		public readonly TypeParameterSet TypeParameters;

		public readonly Syntax.ExpressionNode ExplicitInterface;

		public readonly SourceLocation Location;

		public readonly CacheOptions Left;

		public CacheOptions(string name) : this(name, SourceLocation.None)
		{
		}

		public CacheOptions(string name, SourceLocation location) : this(name, null, null, location)
		{
		}

		public CacheOptions(string name, TypeParameterSet typeParameters, SourceLocation location) : this(name, typeParameters, null, location)
		{
		}

		public CacheOptions(string name, TypeParameterSet typeParameters, Syntax.ExpressionNode explicitInterface, SourceLocation location)
		{
			Name = name;
			TypeParameters = typeParameters;
			ExplicitInterface = explicitInterface;
			Location = location;
		}

		public CacheOptions(CacheOptions left, CacheOptions right) : this(right.Name, right.TypeParameters, right.ExplicitInterface, right.Location)
		{
			Left = left;
		}

		public string S4Y8a7J9gE
		{
			get { return Name; }
		}

		public TypeParameterSet P9a8uqBte9
		{
			get { return TypeParameters; }
		}

		public CacheOptions VNC81qbyLr
		{
			get { return Left; }
		}

		public string GetName()
		{
			return Name;
		}

		public SourceLocation GetLocation()
		{
			return Location;
		}

		public TypeParameterSet GetTypeParameters()
		{
			return TypeParameters;
		}

		// The part to the left (A.B of A.B.C), null for a simple name.
		public CacheOptions Parent
		{
			get { return Left; }
		}

		// The number of type parameters written with the name.
		public int GetArity()
		{
			return TypeParameters == null ? 0 : TypeParameters.Count;
		}

		// The qualified name, left parts first, separated by dots.
		public override string ToString()
		{
			return Left == null ? Name : Left.ToString() + "." + Name;
		}

		// The name as diagnostics show it.
		public string ToDisplayString()
		{
			return ToString();
		}

		/// <summary>
		/// name qualified by left (a dotted name, or a member named through an interface), written at
		/// location.
		/// </summary>
		public CacheOptions(CacheOptions left, string name, SourceLocation location) : this(name, location)
		{
			Left = left;
		}

		/// <summary>
		/// The name that stands where the parser recovered from a missing one.
		/// </summary>
		public static readonly CacheOptions MissingName = new CacheOptions(string.Empty);

		public SourceLocation SHg8PiHvFy
		{
			get { return Location; }
		}

		/// <summary>
		/// Whether type parameters were written with the name.
		/// </summary>
		public bool HasTypeParameters()
		{
			return TypeParameters != null;
		}

		/// <summary>
		/// The name as reports show it.
		/// </summary>
		public string BvP8Ngd2Yt()
		{
			return ToString();
		}

		/// <summary>
		/// The metadata name of name with the given type parameters: the name, and for a generic name the
		/// arity after the CLR's arity mark.
		/// </summary>
		public static string GetMetadataName(string name, TypeParameterSet typeParameters)
		{
			return typeParameters == null ? name : name + "`" + typeParameters.Count;
		}

		/// <summary>
		/// The members of left that the selector picks rather than a name: with
		/// MemberTables.BindingContext.Default, the indexers of left (a documentation reference
		/// written T.this[...]).
		/// </summary>
		public readonly Bindings.BindingMode Selector;

		public CacheOptions(CacheOptions left, Bindings.BindingMode selector, SourceLocation location) : this(string.Empty, location)
		{
			Left = left;
			Selector = selector;
		}
	}
}
