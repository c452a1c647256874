namespace zeus.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("zeus.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap Save
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Save"))); }
        }

        internal static global::System.Drawing.Bitmap Save_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Save_down"))); }
        }

        internal static global::System.Drawing.Bitmap SettingsNew
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SettingsNew"))); }
        }

        internal static global::System.Drawing.Bitmap SettingsNew_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SettingsNew_down"))); }
        }

        internal static global::System.Drawing.Bitmap Scan
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Scan"))); }
        }

        internal static global::System.Drawing.Bitmap Scan_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Scan_down"))); }
        }

        internal static global::System.Drawing.Bitmap Open
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Open"))); }
        }

        internal static global::System.Drawing.Bitmap Open_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Open_down"))); }
        }

        internal static global::System.Drawing.Bitmap Delete
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Delete"))); }
        }

        internal static global::System.Drawing.Bitmap Delete_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Delete_down"))); }
        }

        internal static global::System.Drawing.Bitmap Help
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Help"))); }
        }

        internal static global::System.Drawing.Bitmap Help_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Help_down"))); }
        }

        internal static global::System.Drawing.Bitmap Previous
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Previous"))); }
        }

        internal static global::System.Drawing.Bitmap Previous_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Previous_down"))); }
        }

        internal static global::System.Drawing.Bitmap Next
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Next"))); }
        }

        internal static global::System.Drawing.Bitmap Next_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Next_down"))); }
        }

        internal static global::System.Drawing.Bitmap Clip
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Clip"))); }
        }

        internal static global::System.Drawing.Bitmap Clip_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Clip_down"))); }
        }

        internal static global::System.Drawing.Bitmap M1
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M1"))); }
        }

        internal static global::System.Drawing.Bitmap M1_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M1_down"))); }
        }

        internal static global::System.Drawing.Bitmap M2
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M2"))); }
        }

        internal static global::System.Drawing.Bitmap M2_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M2_down"))); }
        }

        internal static global::System.Drawing.Bitmap M3
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M3"))); }
        }

        internal static global::System.Drawing.Bitmap M3_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M3_down"))); }
        }

        internal static global::System.Drawing.Bitmap M4
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M4"))); }
        }

        internal static global::System.Drawing.Bitmap M4_down
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("M4_down"))); }
        }

        internal static global::System.Drawing.Bitmap dir_open
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("dir_open"))); }
        }

        internal static global::System.Drawing.Bitmap dir_close
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("dir_close"))); }
        }
    }
}
