/*
 * Checks every XAML view that a page of the three UIPs shows against the page's type. Each
 * {Binding} whose path starts with a member name must name a public member of the page, or of the
 * DataType of the DataTemplate around it. Page types are found by walking the IL of each UIP's
 * UipNavigation and UipStart with Cecil. They are then loaded as metadata through a
 * MetadataLoadContext over the test output folder and the framework reference assemblies.
 * PageViews.FindViewType supplies each page's view type, which is matched to a XAML file from the
 * checkout by its x:Class. Failures from all UIPs are collected and reported together in one
 * assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Solmera.Dalnoren.UI;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The views that the pages of the three maps show, read from the XAML of the checkout. WPF does not run here, and Mono
    /// loads no type with a WPF field: the pages are followed through their IL (Cecil) and looked at as metadata
    /// (MetadataLoadContext), where <see cref="PageViews.FindViewType"/> finds their views as it does in the UIP.
    /// </summary>
    public class ViewBindingTests
    {
        [Fact]
        public void ViewsOfThePagesBindMembersTheirPagesHave()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The framework reference folder comes from an assembly metadata entry on the test
            // assembly; Single throws if that entry is missing or appears twice.
            string framework = typeof(ViewBindingTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(data => data.Key == "FrameworkReferenceAssemblies").Value;
            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(bin);
            // The resolver sees the output folder's DLLs, the framework reference DLLs and their
            // Facades, so page types can be resolved without loading them for execution.
            using var context = new MetadataLoadContext(new PathAssemblyResolver(Directory.GetFiles(bin, "*.dll").Concat(Directory.GetFiles(framework, "*.dll")).Concat(Directory.GetFiles(Path.Combine(framework, "Facades"), "*.dll"))));
            // Cecil writes nested type names with '/', reflection with '+', hence the Replace
            // before the type is looked up in the metadata context.
            Func<TypeDefinition, Type> typeOf = type => context.LoadFromAssemblyName(type.Module.Assembly.FullName).GetType(type.FullName.Replace('/', '+'));
            // IPage is taken from the metadata context, because IsAssignableFrom only compares
            // types loaded in the same context.
            Type pageInterface = typeOf(Read(resolver, typeof(IPage)));
            Type[][] uips =
            {
                new[] { typeof(Solmera.Dalnoren.GARTAREX.Hart.UipNavigation), typeof(Solmera.Dalnoren.GARTAREX.Hart.UipStart) },
                new[] { typeof(Solmera.Dalnoren.GARTAREX.Fieldbus.UipNavigation), typeof(Solmera.Dalnoren.GARTAREX.Fieldbus.UipStart) },
                new[] { typeof(Solmera.Dalnoren.FENVANOR.Hart.UipNavigation), typeof(Solmera.Dalnoren.FENVANOR.Hart.UipStart) },
            };

            string root = bin;
            while (!File.Exists(Path.Combine(root, "Solmera.Dalnoren.slnx")))
            {
                // BaseDirectory ends with a separator, and without TrimEnd GetDirectoryName would
                // only drop that separator instead of moving up a folder. If no folder holds the
                // solution file, root becomes null and Path.Combine throws.
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }

            XName xamlClass = XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml");
            // Only root elements with an x:Class are keyed, and ToDictionary throws if two XAML
            // files declare the same class.
            var xamlByClass = Directory.GetFiles(root, "*.xaml", SearchOption.AllDirectories).Select(file => new { file, xaml = XDocument.Load(file) })
                .Where(view => view.xaml.Root.Attribute(xamlClass) != null).ToDictionary(view => view.xaml.Root.Attribute(xamlClass).Value);
            var failures = new List<string>();
            foreach (Type[] uip in uips)
            {
                Assembly uipAssembly = context.LoadFromAssemblyName(uip[0].Assembly.FullName);
                // Only concrete types that implement IPage in the metadata context are checked,
                // although Pages returns every type reached.
                foreach (Type page in Pages(resolver, uip).Where(type => !type.IsAbstract).Select(typeOf).Where(pageInterface.IsAssignableFrom))
                {
                    Type view = PageViews.FindViewType(page, uipAssembly);
                    // Pages without a view, or whose view class has no XAML file in the checkout,
                    // are skipped.
                    if (view != null && xamlByClass.TryGetValue(view.FullName, out var found))
                    {
                        failures.AddRange(Unresolved(found.xaml, page, view.Assembly, context).Select(name => found.file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar) + ": " + name + " (" + page.FullName + ")"));
                    }
                }
            }

            // The same framework page can be reached from several UIPs and give the same line, so
            // duplicates are dropped and the report is sorted.
            Assert.True(failures.Count == 0, "Bindings their page lacks:\n" + string.Join("\n", failures.Distinct().OrderBy(line => line)));
        }

        /// <summary>
        /// The types that the code of a UIP's map and start names, followed through their IL: its pages (the root page and
        /// the pages of the map with their tabs, wizard steps, sub pages and dialogs) among them.
        /// </summary>
        private static HashSet<TypeDefinition> Pages(IAssemblyResolver resolver, Type[] roots)
        {
            // A breadth-first walk in which seen is both the result and the guard that stops types
            // referring to each other from looping.
            var seen = new HashSet<TypeDefinition>();
            var queue = new Queue<TypeReference>(roots.Select(type => Read(resolver, type)));
            while (queue.Count > 0)
            {
                TypeReference reference = queue.Dequeue();
                string assembly = (reference?.Scope as AssemblyNameReference)?.Name ?? reference?.Module?.Assembly.Name.Name;
                // Only types from assemblies named "Solmera." are resolved, and generic parameters
                // are dropped.
                TypeDefinition type = assembly == null || !assembly.StartsWith("Solmera.", StringComparison.Ordinal) || reference.IsGenericParameter ? null : reference.Resolve();
                // The check is repeated on the resolved definition. Null entries, which BaseType
                // and operands that are not members add to the queue, fall out here too.
                if (type == null || !type.Module.Assembly.Name.Name.StartsWith("Solmera.", StringComparison.Ordinal) || !seen.Add(type))
                {
                    continue;
                }

                // Nested types and the base type are walked as well, so pages defined inside other
                // types or inherited from are reached.
                type.NestedTypes.Concat(new[] { type.BaseType }).ToList().ForEach(queue.Enqueue);
                foreach (Instruction instruction in type.Methods.Where(method => method.HasBody).SelectMany(method => method.Body.Instructions))
                {
                    var member = instruction.Operand as MemberReference;
                    // A type operand is taken as it is; for a method or field operand, the type
                    // that declares it is taken.
                    TypeReference used = member as TypeReference ?? member?.DeclaringType;
                    queue.Enqueue(used);
                    ((used as GenericInstanceType)?.GenericArguments ?? Enumerable.Empty<TypeReference>()).Concat((member as GenericInstanceMethod)?.GenericArguments ?? Enumerable.Empty<TypeReference>()).ToList().ForEach(queue.Enqueue);
                }
            }

            return seen;
        }

        /// <summary>
        /// Finds the Cecil definition for a runtime type by its assembly's full name and the type's
        /// full name.
        /// </summary>
        private static TypeDefinition Read(IAssemblyResolver resolver, Type type) => resolver.Resolve(AssemblyNameReference.Parse(type.Assembly.FullName)).MainModule.GetType(type.FullName);

        /// <summary>
        /// The bindings of a view whose path's first member its page (inside a DataTemplate with a DataType: that type) lacks.
        /// </summary>
        private static IEnumerable<string> Unresolved(XDocument xaml, Type page, Assembly viewAssembly, MetadataLoadContext context)
        {
            // Only attributes without a namespace whose value starts with "{Binding" are examined;
            // property element syntax is not.
            foreach (XAttribute attribute in xaml.Descendants().Attributes().Where(a => a.Name.Namespace == XNamespace.None && a.Value.StartsWith("{Binding", StringComparison.Ordinal)))
            {
                // Substring(8) drops "{Binding" and the rest is split on commas. For example,
                // "{Binding Path=Items[0].Name, Mode=TwoWay}" gives "Path=Items[0].Name" and
                // "Mode=TwoWay".
                string[] parts = attribute.Value.Substring(8).TrimEnd('}').Split(',').Select(part => part.Trim()).ToArray();
                // The path is the first part without '=' once any "Path=" is removed, which gives
                // "Items[0].Name" in that example. A bare "{Binding}" gives no path.
                string path = parts.Select(part => part.StartsWith("Path=", StringComparison.Ordinal) ? part.Substring(5) : part).FirstOrDefault(part => part.Length > 0 && !part.Contains("="));
                // Paths starting with '(', '[' or '.' do not begin with a member name, and
                // bindings with ElementName, RelativeSource or Source are not bound to the page,
                // so neither is checked.
                if (path == null || "([.".Contains(path[0]) || parts.Any(part => part.StartsWith("ElementName", StringComparison.Ordinal) || part.StartsWith("RelativeSource", StringComparison.Ordinal) || part.StartsWith("Source", StringComparison.Ordinal)))
                {
                    continue;
                }

                // The binding's source: the page, the DataType of the DataTemplate around it, or unknown (another DataContext, an item).
                Type type = page;
                // A DataContext attribute is resolved against the parent's context, so its own
                // element is left out. For any other attribute, the element's own DataContext
                // already changes the source, so the element itself is included.
                foreach (XElement element in attribute.Name.LocalName == "DataContext" ? attribute.Parent.Ancestors() : attribute.Parent.AncestorsAndSelf())
                {
                    if (element.Name.LocalName.EndsWith("DataTemplate", StringComparison.Ordinal))
                    {
                        // "{x:Type local:Foo}" becomes "local:Foo". Its prefix selects the xmlns,
                        // and "clr-namespace:Ns;assembly=Asm" leads to type Ns.Foo in assembly
                        // Asm, or in the view's assembly when no assembly is named.
                        string dataType = element.Attribute("DataType")?.Value.Replace("{x:Type ", string.Empty).TrimEnd('}').Trim();
                        string[] name = dataType?.Split(':');
                        string clr = dataType == null ? null : element.GetNamespaceOfPrefix(name.Length > 1 ? name[0] : string.Empty)?.NamespaceName.Replace("clr-namespace:", string.Empty);
                        type = clr == null ? null : (clr.Contains("assembly=") ? context.LoadFromAssemblyName(clr.Split('=').Last()) : viewAssembly).GetType(clr.Split(';')[0] + "." + name.Last());
                        // A DataType that cannot be found is reported. A DataTemplate without a
                        // DataType leaves the source unknown and reports nothing.
                        if (type == null && dataType != null)
                        {
                            yield return "DataType " + dataType;
                        }

                        // Only the nearest DataTemplate counts.
                        break;
                    }

                    // A DataContext set on an element or in a property element, or an item
                    // container style, gives the binding a source that cannot be known here, so
                    // the binding is not checked.
                    if (element.Attribute("DataContext") != null || element.Name.LocalName.EndsWith(".DataContext", StringComparison.Ordinal) || element.Name.LocalName.EndsWith(".ItemContainerStyle", StringComparison.Ordinal))
                    {
                        type = null;
                        break;
                    }
                }

                // Only the leading name is checked: "Items[0].Name" gives "Items".
                string member = new string(path.TakeWhile(c => !".[(/".Contains(c)).ToArray());
                if (type != null && !HasMember(type, member))
                {
                    // Names missing on the page are reported alone; names missing on a DataType
                    // get " of " and that type's name.
                    yield return member + (type == page ? string.Empty : " of " + type.Name);
                }
            }
        }

        private static bool HasMember(Type type, string name)
        {
            // Each level is searched with DeclaredOnly while walking the base classes, so
            // inherited public static members are found as well as instance members.
            for (Type each = type; each != null; each = each.BaseType)
            {
                if (each.GetMember(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly).Length > 0)
                {
                    return true;
                }
            }

            // An interface has no base type, so members inherited from its base interfaces are
            // found only through GetInterfaces.
            return type.GetInterfaces().Any(face => face.GetMember(name).Length > 0);
        }
    }
}
