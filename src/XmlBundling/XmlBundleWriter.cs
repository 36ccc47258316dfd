/*
 * Turns each script member's documentation text into an XML element and streams it into one bundle
 * file, adding diagnostics along the way. WriteBundle opens the output and visits the context;
 * each member then passes through ProcessDocumentNodes. That method checks parameter tags, expands
 * include elements from cached external files, and rewrites cross-reference attributes after
 * parsing them. It finally checks page references against the member or its parents.
 * ResolveReference clears four shared fields before each parse and reads them back afterwards, so
 * they only ever describe the reference currently being resolved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Attributes;
using Arguments;
using AttributeModel;
using NamespaceExpressions;
using Argument = ParameterDeclarations.Argument;
using Startup;
using MemberNames;
using ModelFields;
using Context;
using Descriptors;
using ModelTypes;
using Diagnostics;
using DocumentTree;
using EventBinding = ImportedEvents.ImportedEvent;
using OwnedElement = ModelProperties.PropertyDefinition;
using ModelProperties;
using Hashing;
using Interception.Stubs;
using MemberKinds;
using CrossReferenceParameters;
using Lookup;
using MemberModel;
using Messages;
using Metadata.Descriptors;
using ModelMethods;
using ModuleCompilation;
using CrossReferenceScopes;
using SignatureParameters;
using IReporter = Reporting.DiagnosticListener;
using SilentReporter = Reporting.Silent.NullListener;
using Reporting;
using Rewriting;
using Scripting.Runtime;
using ModelMembers;
using BufferedReaders;
using StructuralComparers;
using Syntax;
using Typing;
using ParameterLists;
using MemberTables;
using MemberContexts;
using Sinks;

namespace XmlBundling
{
	internal class XmlBundleWriter
	{
		private readonly XmlDocument _document;

		private readonly EmitContext _context;

		private readonly EmitContext _scriptContext;

		/// <summary>
		/// Assigned by WriteBundle before the context is visited; ProcessDocumentNodes writes every
		/// member element here, so it must be set first.
		/// </summary>
		private XmlWriter _writer;

		/// <summary>
		/// Line break plus a fixed prefix, put in front of every line of member content so the text
		/// is indented under its element.
		/// </summary>
		private static readonly string Indent;

		/// <summary>
		/// Loaded include files keyed by the combined path, so a file named by several include
		/// elements is read only once.
		/// </summary>
		private Dictionary<string, XmlDocument> _includedDocuments;

		/// <summary>
		/// Created on the first reference parse and reused by every later parse.
		/// </summary>
		private HashState _hashState;

		/// <summary>
		/// Together with the next three fields, cleared just before each reference parse and read
		/// right after it to choose a lookup strategy.
		/// </summary>
		private CacheOptions _currentTarget;

		private List<PageLoaderBinding> _handlers;

		private PassthroughNode _match;

		private ElementDescriptor.NodeKind? _operation;

		static XmlBundleWriter()
		{
			Initializer.Initialize();
			// Initializer.Initialize runs before the first StringTable lookup, so this order must
			// be kept.
			Indent = Environment.NewLine + StringTable.Get(78284);
		}

		private DiagnosticSink GetDiagnostics()
		{
			return _context.GetSession().GetDiagnostics();
		}

		public CacheOptions GetCurrentTarget()
		{
			return _currentTarget;
		}

		public void SetCurrentTarget(CacheOptions value)
		{
			_currentTarget = value;
		}

		public List<PageLoaderBinding> GetHandlers()
		{
			return _handlers;
		}

		public void SetHandlers(List<PageLoaderBinding> value)
		{
			_handlers = value;
		}

		public PassthroughNode GetMatch()
		{
			return _match;
		}

		public void SetMatch(PassthroughNode value)
		{
			_match = value;
		}

		public ElementDescriptor.NodeKind? GetOperation()
		{
			return _operation;
		}

		public void SetOperation(ElementDescriptor.NodeKind? value)
		{
			_operation = value;
		}

		/// <summary>
		/// Builds the member element with its name attribute and parsed content. On malformed
		/// content it reports diagnostic 1570 and returns a comment node instead of an element.
		/// </summary>
		private XmlNode CreateContentElement(CacheBackend backend, string name)
		{
			XmlDocument document = _document;
			try
			{
				XmlElement element = document.CreateElement(StringTable.Get(75298));
				element.SetAttribute(StringTable.Get(75314), name);
				string content = backend.GetRawContent();
				// This first assignment parses the raw text, so malformed XML throws here before
				// any reformatting is done.
				element.InnerXml = content;
				string[] lines = content.Split('\n');
				// Content is reassigned with Indent before every line; for example "a\nb" becomes
				// Indent+"a"+Indent+"b".
				element.InnerXml = Indent + string.Join(Indent, lines);
				return element;
			}
			catch (Exception ex)
			{
				GetDiagnostics().Report(1570, 1, backend.GetLocation(), StringTable.Get(75326), backend.GetName(), ex.Message);
				return document.CreateComment(string.Format(StringTable.Get(75470), name));
			}
		}

		internal void ProcessDocumentNodes(CacheBackend backend)
		{
			// The element name is the member's prefix followed by its signature text.
			string name = backend.GetPrefix() + backend.DescribeSignature();
			XmlNode node = CreateContentElement(backend, name);
			XmlElement element = node as XmlElement;
			// A comment node returned on parse failure skips every check and is written out as it
			// is.
			if (element != null)
			{
				IAttributeSource source = backend as IAttributeSource;
				if (source != null)
				{
					ValidateParameters(backend, source, element);
				}

				XmlNodeList includes = node.SelectNodes(StringTable.Get(75594));
				if (includes.Count > 0)
				{
					// The matches are copied first because expanding an include inserts and
					// removes nodes, which would disturb the live node list during enumeration.
					List<XmlNode> pending = new List<XmlNode>(includes.Count);
					foreach (XmlNode include in includes)
					{
						pending.Add(include);
					}
					foreach (XmlNode include in pending)
					{
						XmlElement includeElement = (XmlElement)include;
						// A false result means the imported nodes now stand before the include
						// element, so the element itself is dropped; a true result leaves it in
						// place next to an explanatory comment.
						if (!ExpandInclude(backend, includeElement))
						{
							includeElement.ParentNode.RemoveChild(includeElement);
						}
					}
				}

				// Each query's matches are resolved against the known members, and the attribute
				// is rewritten in place.
				foreach (XmlElement reference in node.SelectNodes(StringTable.Get(75618)))
				{
					ResolveFirstPass(backend, reference);
				}
				foreach (XmlElement reference in node.SelectNodes(StringTable.Get(75634)))
				{
					ResolveSecondPass(backend, reference);
				}
				foreach (XmlElement reference in node.SelectNodes(StringTable.Get(75658)))
				{
					ResolveThirdPass(backend, reference);
				}
				// Page references are only checked after all includes are expanded, so included
				// text is checked too.
				foreach (XmlElement reference in node.SelectNodes(StringTable.Get(75686)))
				{
					CheckPageReference(backend, reference);
				}
				foreach (XmlElement reference in node.SelectNodes(StringTable.Get(75714)))
				{
					CheckInheritedPageReference(backend, reference);
				}
			}
			// The node is written even when it is only a failure comment, so every member leaves a
			// trace in the bundle.
			node.WriteTo(_writer);
		}

		/// <summary>
		/// Returns true when the include element should stay. That happens when an attribute is
		/// missing or the query matches nothing. Missing attributes report 1590; load or query
		/// exceptions report 1589 with both attribute values.
		/// </summary>
		private bool ExpandInclude(CacheBackend backend, XmlElement element)
		{
			bool handled = false;
			string file = element.GetAttribute(StringTable.Get(75748));
			string query = element.GetAttribute(StringTable.Get(75760));
			// GetAttribute gives an empty string for an absent attribute, so this covers both
			// absent and empty values.
			if (file == "")
			{
				GetDiagnostics().ReportPlain(1590, 1, backend.GetLocation(), StringTable.Get(75772));
				element.ParentNode.InsertBefore(element.OwnerDocument.CreateComment(StringTable.Get(75886)), element);
				return true;
			}
			if (query.Length == 0)
			{
				GetDiagnostics().ReportPlain(1590, 1, backend.GetLocation(), StringTable.Get(75938));
				element.ParentNode.InsertBefore(element.OwnerDocument.CreateComment(StringTable.Get(75886)), element);
				return true;
			}

			Exception error = null;
			SourceLocation location = backend.GetLocation();
			// The file path is taken as relative to the directory of the member's source file.
			string path = Path.Combine(Path.GetDirectoryName(location.GetPath()), file);
			XmlDocument document;
			if (!_includedDocuments.TryGetValue(path, out document))
			{
				try
				{
					document = new XmlDocument();
					// With no resolver, loading the include file does not fetch external DTDs or
					// entities.
					document.XmlResolver = null;
					document.Load(path);
					// Only documents that loaded without an exception are cached; a failed load is
					// retried for the next include that names the same path.
					_includedDocuments.Add(path, document);
				}
				catch (Exception ex)
				{
					error = ex;
					element.ParentNode.InsertBefore(element.OwnerDocument.CreateComment(string.Format(StringTable.Get(76052), file)), element);
				}
			}

			if (document != null)
			{
				try
				{
					XmlNodeList nodes = document.SelectNodes(query);
					if (nodes.Count == 0)
					{
						element.ParentNode.InsertBefore(element.OwnerDocument.CreateComment(StringTable.Get(76182)), element);
						handled = true;
					}
					foreach (XmlNode imported in nodes)
					{
						// Deep imports keep the order of the query results, each one placed just
						// before the include element.
						element.ParentNode.InsertBefore(element.OwnerDocument.ImportNode(imported, true), element);
					}
				}
				catch (Exception ex)
				{
					error = ex;
					element.ParentNode.InsertBefore(element.OwnerDocument.CreateComment(StringTable.Get(76322)), element);
				}
			}

			if (error != null)
			{
				GetDiagnostics().ReportFormatted(1589, 1, backend.GetLocation(), StringTable.Get(76418), new object[] { query, file, error.Message });
			}
			return handled;
		}

		/// <summary>
		/// The three resolve passes differ only in which query chose their elements; all of them
		/// delegate to ResolveReference.
		/// </summary>
		private void ResolveFirstPass(CacheBackend backend, XmlElement element)
		{
			ResolveReference(backend, element);
		}

		private void ResolveSecondPass(CacheBackend backend, XmlElement element)
		{
			ResolveReference(backend, element);
		}

		private void ResolveThirdPass(CacheBackend backend, XmlElement element)
		{
			ResolveReference(backend, element);
		}

		/// <summary>
		/// Elements without the name attribute are ignored. Otherwise diagnostic 1711 is reported
		/// unless the member's own pages contain that name.
		/// </summary>
		private static void CheckPageReference(object backend, object element)
		{
			XmlElement xmlElement = (XmlElement)element;
			if (!xmlElement.HasAttribute(StringTable.Get(75314)))
			{
				return;
			}
			string name = xmlElement.GetAttribute(StringTable.Get(75314));
			CacheBackend owner = (CacheBackend)backend;
			if (owner.GetPages() != null && owner.GetPages().FindPage(name) != null)
			{
				return;
			}
			owner.GetSession().GetDiagnostics().Report(1711, 2, owner.GetLocation(), StringTable.Get(76532), owner.GetName(), name);
		}

		/// <summary>
		/// Like CheckPageReference, but it walks up the Parent chain and succeeds if any ancestor
		/// has the page; otherwise it reports 1735 for the original member.
		/// </summary>
		private static void CheckInheritedPageReference(object backend, object element)
		{
			XmlElement xmlElement = (XmlElement)element;
			if (!xmlElement.HasAttribute(StringTable.Get(75314)))
			{
				return;
			}
			string name = xmlElement.GetAttribute(StringTable.Get(75314));
			CacheBackend owner = (CacheBackend)backend;
			CacheBackend current = owner;
			while (current != null)
			{
				if (current.GetPages() != null && current.GetPages().FindPage(name) != null)
				{
					return;
				}
				current = current.Parent;
			}
			owner.GetSession().GetDiagnostics().Report(1735, 2, owner.GetLocation(), StringTable.Get(76718), owner.GetName(), name);
		}

		/// <summary>
		/// Resolves a dotted target recursively, root first. The root goes through ResolvePage. A
		/// binding parent is wrapped with the next name, and a typed parent has a nested type
		/// looked up. Any other parent is returned unchanged, and a failed type lookup gives null.
		/// </summary>
		private ExpressionNode ResolveTarget(VisitContext context, CacheOptions options)
		{
			if (options.Parent == null)
			{
				return context.ResolvePage(options.Name, options.GetArity(), BindingKind.Member, SourceLocation.None);
			}
			ExpressionNode parent = ResolveTarget(context, options.Parent);
			BindingNode binding = parent as BindingNode;
			if (binding != null)
			{
				return binding.Wrap(context, options.Name, options.GetArity(), BindingKind.Member, SourceLocation.None);
			}
			TypedNode typed = parent as TypedNode;
			if (typed == null)
			{
				return parent;
			}
			TypeInfo type = BindingContext.Resolve(typed.Type, options.Name, options.GetArity(), false);
			if (type == null)
			{
				return null;
			}
			return new PassthroughNode(type, SourceLocation.None);
		}

		private void ResolveReference(CacheBackend backend, XmlElement element)
		{
			// Both the value and a presence check are needed, because an absent attribute and an
			// empty one both read as an empty string.
			string text = element.GetAttribute(StringTable.Get(76876));
			if (!element.HasAttribute(StringTable.Get(76876)))
			{
				return;
			}
			// A value whose second character is a colon already carries a kind prefix and is left
			// as written.
			if (text.Length > 2 && text[1] == ':')
			{
				return;
			}

			// Braces are accepted in place of angle brackets, so "List{T}" is parsed as "List<T>".
			text = text.Replace('{', '<').Replace('}', '>');
			Encoding encoding = _context.GetSession().GetSettings().Encoding;
			MemoryStream stream = new MemoryStream(encoding.GetBytes(text));
			SourceLocation location = backend.GetLocation();
			ResourceNode resource = new ResourceNode(_scriptContext, location.GetFileName());
			// Parse errors go to a private sink with a silent reporter; they are only counted here
			// and then surfaced as diagnostic 1584.
			DiagnosticSink diagnostics = new DiagnosticSink(_scriptContext.GetSession(), new SilentReporter());
			if (_hashState == null)
			{
				HashState state = new HashState();
				state.IsEnabled = true;
				_hashState = state;
			}
			StackMachine machine = new StackMachine(new BufferedStreamReader(stream, encoding, _hashState.Symbols), resource, diagnostics, _hashState);
			// The four shared fields are cleared so that values left over from an earlier
			// reference are never read.
			SetHandlers(null);
			SetCurrentTarget(null);
			SetMatch(null);
			SetOperation(null);
			machine.GetOptions().Mode = 1048579;
			machine.GetOptions().Strict = true;
			machine.Run();

			if (diagnostics.GetErrorCount() > 0)
			{
				GetDiagnostics().Report(1584, 1, backend.GetLocation(), StringTable.Get(76888), backend.GetName(), text);
				// An unparsable reference keeps its text behind a fixed marker prefix and skips
				// any member lookup.
				element.SetAttribute(StringTable.Get(76876), StringTable.Get(77030) + text);
				return;
			}

			ExpressionNode target = null;
			ArrayNode found = null;
			TypeInfo scope = null;
			string memberName = null;

			// A parsed match is used directly when no handler list was produced or when a target
			// name was also set.
			if (GetMatch() != null && (GetHandlers() == null || GetCurrentTarget() != null))
			{
				found = GetMatch().Type;
			}

			// Lookup is needed for a named target or an operation. A matched type becomes the
			// search scope, an operation searches the member's own type, and a dotted name
			// resolves its parent first.
			if (GetCurrentTarget() != null || GetOperation().HasValue)
			{
				if (found != null)
				{
					scope = (TypeInfo)found;
					found = null;
				}
				else if (GetOperation().HasValue)
				{
					scope = backend.GetHandle();
				}
				else if (GetCurrentTarget().Parent == null)
				{
					target = ResolveTarget(backend, GetCurrentTarget());
					if (target == null)
					{
						scope = backend.GetHandle();
					}
					else if (GetHandlers() == null)
					{
						found = target.Type;
					}
					else if (ReferenceEquals(target.Type.GetDefinition(), backend.GetHandle().GetDefinition()))
					{
						memberName = BindingOptions.DefaultKey;
						scope = target.Type;
					}
				}
				else
				{
					target = ResolveTarget(backend, GetCurrentTarget().Parent);
					if (target != null)
					{
						BindingNode binding = target as BindingNode;
						if (binding == null)
						{
							scope = target.Type;
						}
						else
						{
							target = binding.Wrap(backend, GetCurrentTarget().Name, GetCurrentTarget().GetArity(), BindingKind.Member, SourceLocation.None);
							if (target != null)
							{
								found = target.Type;
							}
						}
					}
				}

				if (GetHandlers() != null)
				{
					// While the handlers receive their adapter, the session reporter is swapped
					// for a silent one. The finally block restores the old reporter even if
					// SetSource throws.
					IReporter previous = backend.GetState().GetSession().GetDiagnostics().SwapReporter(new SilentReporter());
					try
					{
						PageCacheAdapter adapter = new PageCacheAdapter(backend, GetCurrentTarget() ?? CacheOptions.Empty);
						foreach (PageLoaderBinding handler in GetHandlers())
						{
							handler.SetSource(adapter);
						}
					}
					finally
					{
						backend.GetState().GetSession().GetDiagnostics().SwapReporter(previous);
					}
				}

				if (scope != null)
				{
					if (memberName == null)
					{
						memberName = GetOperation().HasValue ? ElementDescriptor.GetAlias(GetOperation().Value) : GetCurrentTarget().Name;
					}

					// This is the number of handlers compared against each candidate's parameters.
					// For a getter or setter the last handler is left out, because it is checked
					// against the owner instead.
					int count;
					ElementDescriptor.NodeKind? operation = GetOperation();
					if (operation == ElementDescriptor.NodeKind.Setter || operation == ElementDescriptor.NodeKind.Getter)
					{
						count = GetHandlers().Count - 1;
					}
					else if (GetHandlers() != null)
					{
						count = GetHandlers().Count;
					}
					else
					{
						count = 0;
					}

					// Holds the deepest handler index that failed to match in any candidate; it
					// stays -1 if no comparison failed.
					int furthest = -1;
					while (scope != null)
					{
						IList<ArrayNode> members = BindingContext.FindMembers(scope, memberName, true);
						if (members != null)
						{
							foreach (ArrayNode candidate in members)
							{
								// Candidates are skipped when their arity differs from the
								// target's GetArity.
								if (GetCurrentTarget() != null && candidate.Flags() != GetCurrentTarget().GetArity())
								{
									continue;
								}

								if (GetHandlers() != null)
								{
									IAttributeSource source = candidate as IAttributeSource;
									if (source == null)
									{
										continue;
									}
									if (candidate.Kind == TypeKind.Operator && !GetOperation().HasValue)
									{
										continue;
									}

									ContextHandle handle = source.GetContext();
									int index = 0;
									while (index < count)
									{
										PageLoaderBinding handler = GetHandlers()[index];
										// A parameter matches only if the candidate has that many
										// arguments, the handler and its page are present, the
										// pages are deeply equal, and bits 2 and 4 of the token
										// and the argument flags agree.
										if (index >= handle.GetCount()
											|| handler == null
											|| handler.GetPage() == null
											|| !ArrayEquality.DeepComparer.DeepEquals(handler.GetPage(), handle.GetValues()[index])
											|| ((byte)handler.Token & 6) != ((byte)handle.GetArguments()[index].GetFlags() & 6))
										{
											if (index > furthest)
											{
												furthest = index;
											}
											index = -1;
											break;
										}
										index++;
									}
									if (index < 0)
									{
										continue;
									}

									ElementDescriptor.NodeKind? currentOperation = GetOperation();
									if (currentOperation == ElementDescriptor.NodeKind.Setter || currentOperation == ElementDescriptor.NodeKind.Getter)
									{
										if (!ReferenceEquals(source.GetOwner(), GetHandlers()[count].GetPage()))
										{
											// Setting count + 1 marks an owner mismatch, which is
											// reported as 1581 rather than as a parameter
											// position.
											furthest = count + 1;
											continue;
										}
									}
									else if (count != handle.GetCount())
									{
										continue;
									}
								}

								if (found == null)
								{
									found = candidate;
									continue;
								}
								// A second acceptable candidate is reported as ambiguous,
								// diagnostic 419, and the search keeps the first one.
								GetDiagnostics().ReportFormatted(419, 3, backend.GetLocation(), StringTable.Get(77038), new object[] { text, found.Text(), candidate.Text() });
								break;
							}
						}
						// Base types are searched only until a member is found.
						scope = found != null ? null : scope.GetBaseType();
					}

					if (found == null && furthest >= 0)
					{
						// Positions are reported 1-based; with count 3 and furthest 1, positions 2
						// and 3 each get diagnostic 1580. When furthest is count + 1 this loop
						// does not run.
						for (int position = furthest; position < count; position++)
						{
							GetDiagnostics().Report(1580, 1, backend.GetLocation(), StringTable.Get(77268), (position + 1).ToString(), text);
						}
						if (furthest == count + 1)
						{
							GetDiagnostics().ReportSingle(1581, 1, backend.GetLocation(), StringTable.Get(77408), text);
						}
					}
				}
			}

			// On failure the reference gets the same marker prefix as a parse error. On success
			// the kind prefix is placed before the member signature, but for the Senary descriptor
			// the resolved target's description is used.
			if (found == null)
			{
				GetDiagnostics().Report(1574, 1, backend.GetLocation(), StringTable.Get(77522), backend.GetName(), text);
				text = StringTable.Get(77030) + text;
			}
			else if (ReferenceEquals(found, TypeDescriptor.Senary))
			{
				text = StringTable.Get(77670) + target.Describe();
			}
			else
			{
				text = GetKindPrefix(found) + found.DescribeSignature();
			}
			element.SetAttribute(StringTable.Get(76876), text);
		}

		/// <summary>
		/// Chooses a prefix by the member's runtime type. Any type not listed throws
		/// NotImplementedException.
		/// </summary>
		private static string GetKindPrefix(object member)
		{
			if (member is CallbackHandle)
			{
				return StringTable.Get(77678);
			}
			if (member is AttributeBuilderSource)
			{
				return StringTable.Get(77686);
			}
			if (member is EventBinding)
			{
				return StringTable.Get(77694);
			}
			if (member is OwnedElement)
			{
				return StringTable.Get(77702);
			}
			if (member is TypeInfo)
			{
				return StringTable.Get(30912);
			}
			throw new NotImplementedException(member.GetType().ToString());
		}

		/// <summary>
		/// Checks param tags against the member's arguments. A name the member lacks gives 1572 and
		/// a repeated name gives 1571; undocumented arguments give 1573, but only when at least one
		/// param tag has a name.
		/// </summary>
		private void ValidateParameters(CacheBackend backend, IAttributeSource source, XmlElement element)
		{
			HashSet<string> documented = null;
			foreach (XmlElement parameter in element.SelectNodes(StringTable.Get(19052)))
			{
				string name = parameter.GetAttribute(StringTable.Get(75314));
				if (name.Length == 0)
				{
					continue;
				}
				// Created lazily, so null later means no param tag had a name and the
				// undocumented-argument check is skipped.
				if (documented == null)
				{
					documented = new HashSet<string>();
				}
				if (source.GetContext().IndexOf(name) < 0)
				{
					GetDiagnostics().Report(1572, 2, backend.GetLocation(), StringTable.Get(77710), backend.GetName(), name);
					continue;
				}
				if (documented.Contains(name))
				{
					GetDiagnostics().Report(1571, 2, backend.GetLocation(), StringTable.Get(77886), backend.GetName(), name);
					continue;
				}
				documented.Add(name);
			}

			if (documented == null)
			{
				return;
			}

			TypeReference[] arguments = source.GetContext().GetArguments();
			for (int index = 0; index < arguments.Length; index++)
			{
				Argument argument = (Argument)arguments[index];
				// NullMethodEmitter arguments never need a param tag.
				if (documented.Contains(argument.Name) || argument is NullMethodEmitter)
				{
					continue;
				}
				GetDiagnostics().Report(1573, 4, backend.GetLocation(), StringTable.Get(78002), argument.Name, backend.GetName());
			}
		}

		/// <summary>
		/// Writes the bundle header, visits every member, then closes the elements. It returns
		/// false after reporting diagnostic 1569 on any exception, and the writer is closed either
		/// way.
		/// </summary>
		public bool WriteBundle(string sourcePath, string outputPath)
		{
			XmlTextWriter writer = null;
			try
			{
				writer = new XmlTextWriter(outputPath, null);
				writer.Indentation = 4;
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement(StringTable.Get(78146));
				writer.WriteStartElement(StringTable.Get(10640));
				writer.WriteStartElement(StringTable.Get(75314));
				writer.WriteString(Path.GetFileNameWithoutExtension(sourcePath));
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteStartElement(StringTable.Get(78156));
				_writer = writer;
				_context.Accept(this);
				// A full end element keeps an explicit closing tag even when no members were
				// written.
				writer.WriteFullEndElement();
				writer.WriteEndElement();
				writer.WriteWhitespace(Environment.NewLine);
				writer.WriteEndDocument();
				return true;
			}
			catch (Exception ex)
			{
				GetDiagnostics().ReportGeneral(1569, StringTable.Get(78174), outputPath, ex.Message);
				return false;
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
			}
		}

		/// <summary>
		/// The documentation of the module context. Cross-references are parsed into source files
		/// of a second module of the same compilation (its diagnostics, settings and builders),
		/// whose parser hands what it reads back to this writer.
		/// </summary>
		public XmlBundleWriter(EmitContext context)
		{
			_context = context;
			_scriptContext = new EmitContext(context.GetModuleBuilder(), context.GetCompiledAssembly(), context.GetDiagnosticSink(), context.GetCompilerSettings());
			_scriptContext.SetDocumentation(this);
			_document = new XmlDocument();
			_document.PreserveWhitespace = false;
			_includedDocuments = new Dictionary<string, XmlDocument>();
		}

		// What the parser's reductions hand over while a cross-reference is parsed: the parameter
		// list, the type matched whole, the operator kind and the dotted name.
		public void AddBindings(List<PageLoaderBinding> value)
		{
			SetHandlers(value);
		}

		public void AQ0v2DWMT1(List<PageLoaderBinding> value)
		{
			SetHandlers(value);
		}

		public void AddTarget(PassthroughNode value)
		{
			SetMatch(value);
		}

		public void SetKind(ElementDescriptor.NodeKind value)
		{
			SetOperation(value);
		}

		public void ej8vhF2t0v(CacheOptions value)
		{
			SetCurrentTarget(value);
		}
	}
}
