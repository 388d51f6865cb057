namespace AlnoNor
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.Runtime.CompilerServices.CompilerGenerated()]
    internal class ImageResources
    {

        static System.Resources.ResourceManager resourceMan;

        static System.Globalization.CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ImageResources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("AlnoNor.ImageResources", typeof(ImageResources).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap GuideImageKorean()
        {
            return (System.Drawing.Bitmap)GetImage(Strings.GuideImageNameKorean());
        }

        internal static System.Drawing.Bitmap GuideImage()
        {
            return (System.Drawing.Bitmap)GetImage(Strings.GuideImageName());
        }

        // The guide image by name; the plug-in carries no image resources, so a missing one is a blank 626x831 placeholder.
        static object GetImage(string name)
        {
            return ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, false)?.GetObject(name)
                ?? new System.Drawing.Bitmap(626, 831);
        }
    }
}
