/*
 * An abstract base for objects that keep an Android Context. It gives subclasses empty Init and
 * Dispose hooks to override, reads shader source from the context's assets, and builds
 * preprocessor text.
 */
using Android.Content;
using Jalbetor.Utils;
using System;
using System.Collections.Generic;

namespace Jalbetor.Ogl
{
    public abstract class BaseObject : IDisposable
    {
        protected readonly Context Context;

        protected BaseObject(Context context)
        {
            Context = context;
        }

        public virtual void Init() { }

        public virtual void Dispose() { }

        protected string ShaderSource(string filename)
        {
            return GuiHelper.ShaderSource(Context.Assets, filename);
        }

        /// <summary>
        /// Builds one #define line for each entry. For example, {"N": "4"} gives "#define N 4\n",
        /// and an empty dictionary gives an empty string.
        /// </summary>
        protected string ToShaderDefineCommands(Dictionary<string, string> items)
        {
            var result = "";
            foreach (var (key, value) in items)
            {
                result += "#define " + key + " " + value + "\n";
            }
            return result;
        }
    }
}
