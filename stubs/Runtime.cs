// Stand-in for the Office add-in runtime of Visual Studio (Microsoft.Office.Tools and
// Microsoft.VisualStudio.Tools.Applications.Runtime), not the runtime itself: the types an add-in
// derives from and implements, and AddInRuntime, the runtime's part that loads an add-in into a
// host, hands out its automation object and unloads it. No data cache is served.
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime {
    public interface IRuntimeServiceProvider {
        object GetService(Type serviceType);
    }

    public interface IHostItemProvider {
        void GetHostObject(string primaryType, string primaryCookie, out object hostObject);
    }

    public interface ICachedDataProvider {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    public interface IStartup {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute {
        public StartupObjectAttribute(int index) {
        }
    }

    /// <summary>
    /// Loads add-ins into one host application, which it hands over as the host object.
    /// </summary>
    public sealed class AddInRuntime : IRuntimeServiceProvider, IHostItemProvider {
        readonly object application;

        public AddInRuntime(object application) {
            this.application = application;
        }

        public object GetService(Type serviceType) {
            return serviceType == typeof(IHostItemProvider) ? this : null;
        }

        public void GetHostObject(string primaryType, string primaryCookie, out object hostObject) {
            hostObject = application;
        }

        public Microsoft.Office.Tools.AddIn Load(Type addInType) {
            IStartup addIn = (IStartup)Activator.CreateInstance(addInType, (IRuntimeServiceProvider)this);
            addIn.Initialize();
            addIn.InitializeDataBindings();
            addIn.FinishInitialization();
            return (Microsoft.Office.Tools.AddIn)addIn;
        }

        public object GetAutomationObject(Microsoft.Office.Tools.AddIn addIn) {
            return addIn.RequestComAddInAutomationService();
        }

        public void Unload(Microsoft.Office.Tools.AddIn addIn) {
            ((IStartup)addIn).OnShutdown();
        }
    }
}

namespace Microsoft.Office.Tools {
    public class AddIn {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected AddIn(IHostItemProvider hostItemProvider, IRuntimeServiceProvider runtimeCallback, string primaryCookie,
                        object container, string identifier) {
        }

        public void BeginInit() {
        }

        public void EndInit() {
        }

        protected virtual void OnStartup() {
            if (Startup != null) Startup(this, EventArgs.Empty);
        }

        public virtual void OnShutdown() {
            if (Shutdown != null) Shutdown(this, EventArgs.Empty);
        }

        protected internal virtual object RequestComAddInAutomationService() {
            return null;
        }
    }
}
