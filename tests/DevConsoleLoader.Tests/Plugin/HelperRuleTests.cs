/*
 * The rules that the menu's jobs rest on: ObjectExtensions.Dump's "name: value" lines, its null
 * case and indexers left out, ReflectionHelper reaching a private property declared on a base class
 * and its error for an unknown name, and DGameObject copying children depth-first in sibling order.
 */
using System;
using DevConsoleLoader.MainMenu;
using DevConsoleLoader.Utils;
using UnityEngine;
using Xunit;

namespace DevConsoleLoader.Tests.Plugin
{
    public class HelperRuleTests
    {
        /// <summary>
        /// Three readable properties in a fixed order, one of them null, to pin both the line
        /// format and the order Dump writes them in.
        /// </summary>
        private class Sample
        {
            public string Name { get; } = "box";
            public object Missing { get; } = null;
            public int Size { get; } = 3;
        }

        private class Indexed
        {
            public string Name { get; } = "list";
            public int this[int i] => i;
        }

        private class Base
        {
            /// <summary>
            /// Private and declared only on Base, so reading it through a Derived instance requires
            /// the lookup to climb to the base type.
            /// </summary>
            private int Secret { get; set; } = 5;
        }

        private class Derived : Base
        {
        }

        [Fact]
        public void DumpWritesIndentedNameValueLinesAndNullAsNothing()
        {
            // Dump(2) puts four spaces before each line, so each indent level adds two spaces; the
            // null Missing value prints as nothing after "Missing: ".
            Assert.Equal("    Name: box\n    Missing: \n    Size: 3\n", new Sample().Dump(2));
            Assert.Equal("Name: box\nMissing: \nSize: 3\n", new Sample().Dump());
            // A null target gives "(null)" alone, with no indent and no newline, whatever indent
            // is passed.
            Assert.Equal("(null)", ((object)null).Dump(3));
            // An indexer takes arguments, so it is no value of its own and is left out.
            Assert.Equal("Name: list\n", new Indexed().Dump());
        }

        [Fact]
        public void ReflectionHelperFindsAPrivatePropertyOnABaseClass()
        {
            Derived derived = new Derived();
            Assert.Equal(5, derived.GetPropertyValue("Secret"));
            // The set goes through the same base-class lookup, and the next read proves it changed
            // Base's value from 5 to 9.
            derived.SetPropertyValue("Secret", 9);
            Assert.Equal(9, derived.GetPropertyValue("Secret"));

            ArgumentOutOfRangeException error =
                Assert.Throws<ArgumentOutOfRangeException>(() => derived.GetPropertyValue("Nothing"));
            Assert.Equal("propertyName", error.ParamName);
            Assert.StartsWith("Couldn't find property Nothing in type " + typeof(Derived).FullName, error.Message);
            // A null target throws ArgumentNullException rather than the unknown-name error.
            Assert.Throws<ArgumentNullException>(() => ((object)null).GetPropertyValue("Secret"));
        }

        [Fact]
        public void DGameObjectCopiesChildrenDepthFirstInSiblingOrder()
        {
            GameLoop.Reset();
            GameObject root = new GameObject("root");
            GameObject a = new GameObject("a");
            GameObject b = new GameObject("b");
            a.transform.SetParent(root.transform);
            b.transform.SetParent(root.transform);
            new GameObject("a1").transform.SetParent(a.transform);
            new GameObject("b1").transform.SetParent(b.transform);

            // Children are added a then b, each with one child, so the copy must list a, b and
            // keep a1 under a and b1 under b.
            DGameObject copy = DGameObject.Copy(root);
            Assert.Equal("root", copy.Name);
            Assert.Equal(new[] { "a", "b" }, Array.ConvertAll(copy.Children, c => c.Name));
            Assert.Equal("a1", copy.Children[0].Children[0].Name);
            Assert.Equal("b1", copy.Children[1].Children[0].Name);
            // A bare GameObject gives one component entry, named after the object.
            Assert.Single(copy.Components);
            Assert.Equal("root", copy.Components[0].Name);
            // root has the two children a and b, so childCount is stored as the string "2".
            Assert.Contains(copy.Components[0].Properties, p => p.Key == "childCount" && p.Value == "2");
            GameLoop.Reset();
        }
    }
}
