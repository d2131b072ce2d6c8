using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;

namespace Program.Tests
{
    /// <summary>Helpers the test folders share.</summary>
    internal static class Shared
    {
        /// <summary>The repository's root folder, the one holding stubs/.</summary>
        internal static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Copies a folder with everything under it.</summary>
        internal static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>Calls a method the object keeps private.</summary>
        internal static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);

        /// <summary>A data record holding one text value.</summary>
        internal static xData Record(string id, string value) => new xData
        {
            ID = IDT.Parse(id).CopyIdentifier(),
            Values = new List<xVal> { new xVal { ID = 1, Type = ValType.String, Value = value } },
            Children = new List<xData>(),
        };
    }
}
