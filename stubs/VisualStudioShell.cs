// Stand-in for the Visual Studio package framework (Microsoft.VisualStudio.Shell): the types that
// the add-on uses and that need WPF, which Mono lacks. The IDE stand-in (VisualStudioIde.cs) sites
// the package and shows its tool windows.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using VisualStudioStandIn;

namespace Microsoft.VisualStudio.Shell
{
    public abstract class Package : IServiceProvider
    {
        private static IServiceProvider globalProvider;
        private IServiceProvider site;
        private OleMenuCommandService menuCommandService;
        private readonly Dictionary<Tuple<Type, int>, ToolWindowPane> toolWindows = new Dictionary<Tuple<Type, int>, ToolWindowPane>();

        public void SetSite(IServiceProvider site)
        {
            this.site = site;
            globalProvider = site;
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            return GetService(serviceType);
        }

        protected virtual object GetService(Type serviceType)
        {
            if (serviceType == typeof(IMenuCommandService))
            {
                if (menuCommandService == null)
                    menuCommandService = new OleMenuCommandService(this);
                return menuCommandService;
            }
            return site == null ? null : site.GetService(serviceType);
        }

        public ToolWindowPane FindToolWindow(Type toolWindowType, int id, bool create)
        {
            Tuple<Type, int> key = Tuple.Create(toolWindowType, id);
            ToolWindowPane pane;
            if (!toolWindows.TryGetValue(key, out pane) && create)
            {
                pane = (ToolWindowPane)Activator.CreateInstance(toolWindowType);
                pane.Frame = new WindowFrame(pane);
                toolWindows[key] = pane;
            }
            return pane;
        }

        public static object GetGlobalService(Type serviceType)
        {
            return globalProvider == null ? null : globalProvider.GetService(serviceType);
        }
    }

    public class ToolWindowPane
    {
        private readonly IServiceProvider provider;

        public ToolWindowPane(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public string Caption { get; set; }

        public int BitmapResourceID { get; set; }

        public int BitmapIndex { get; set; }

        public object Frame { get; set; }

        public virtual IWin32Window Window
        {
            get { return null; }
        }

        protected virtual object GetService(Type serviceType)
        {
            return provider == null ? null : provider.GetService(serviceType);
        }
    }

    public class OleMenuCommandService : MenuCommandService
    {
        public OleMenuCommandService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }
    }

    // The registration attributes keep their arguments and do nothing else: no load key is made.
    public abstract class RegistrationArgumentsAttribute : Attribute
    {
        protected RegistrationArgumentsAttribute(params object[] arguments)
        {
            Arguments = arguments;
        }

        public object[] Arguments { get; private set; }
    }

    public sealed class DefaultRegistryRootAttribute : RegistrationArgumentsAttribute
    {
        public DefaultRegistryRootAttribute(string root)
            : base(root)
        {
        }
    }

    public sealed class PackageRegistrationAttribute : RegistrationArgumentsAttribute
    {
        public bool UseManagedResourcesOnly { get; set; }
    }

    public sealed class InstalledProductRegistrationAttribute : RegistrationArgumentsAttribute
    {
        public InstalledProductRegistrationAttribute(bool useInterface, string productName, string productDetails, string productId)
            : base(useInterface, productName, productDetails, productId)
        {
        }

        public int IconResourceID { get; set; }
    }

    public sealed class ProvideLoadKeyAttribute : RegistrationArgumentsAttribute
    {
        public ProvideLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, int resourceId)
            : base(minimumEdition, productVersion, productName, companyName, resourceId)
        {
        }
    }

    public sealed class ProvideMenuResourceAttribute : RegistrationArgumentsAttribute
    {
        public ProvideMenuResourceAttribute(int resourceId, int version)
            : base(resourceId, version)
        {
        }
    }

    public sealed class ProvideToolWindowAttribute : RegistrationArgumentsAttribute
    {
        public ProvideToolWindowAttribute(Type toolType)
            : base(toolType)
        {
        }
    }
}
