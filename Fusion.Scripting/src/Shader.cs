/*
 * Reads the shader's description and RGB colour from its native object; GC.KeepAlive after each
 * call keeps the wrapper from being collected while the native call runs.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public unsafe partial class Shader {
        internal Shader(ISubscribable subscriber, CcgShader* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        public string Description {
            get {
                string description = Module1.cgShaderGetDescription(fScriptObj);
                GC.KeepAlive(this);
                return description;
            }
        }

        public void GetRGBColour(ref int red, ref int green, ref int blue) {
            // The channels go through locals because the address of a ref parameter can't be taken
            // without fixed.
            int r = 0, g = 0, b = 0;
            Module1.cgShaderGetRGB(fScriptObj, &r, &g, &b);
            red = r;
            green = g;
            blue = b;
            GC.KeepAlive(this);
        }
    }
}
