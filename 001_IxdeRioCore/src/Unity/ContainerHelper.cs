/*
 * Registers a runtime and a design-time implementation of an interface under two fixed names in a
 * Unity container, and resolves one of them by mode. Design-mode resolution lets exceptions
 * through, while runtime failures return the type's default value.
 */
using Unity;

namespace IxdeRio.Core.Unity
{
    public class ContainerHelper
    {
        #region Private members

        const string RUNTIME_MAPPING = "RUNTIME_MAPPING";
        const string DESIGN_MAPPING = "DESIGN_MAPPING";

        #endregion

        #region Public methods

        public static void RegisterType<TInterface, TRuntime, TDesign>(IUnityContainer container)
            where TRuntime : TInterface
            where TDesign : TInterface
        {
            // The runtime mapping is registered again on every call, while the design mapping is
            // registered only the first time.
            container.RegisterType<TInterface, TRuntime>(RUNTIME_MAPPING);

            if (!container.IsRegistered<TInterface>(DESIGN_MAPPING))
            {
                container.RegisterType<TInterface, TDesign>(DESIGN_MAPPING);
            }
        }

        public static TInterface Resolve<TInterface>(IUnityContainer container, bool isInDesignMode)
        {
            if (isInDesignMode)
            {
                return container.Resolve<TInterface>(DESIGN_MAPPING);
            }

            // Any runtime resolution failure becomes default(TInterface), which is null for
            // interfaces, so callers must check the result.
            try
            {
                return container.Resolve<TInterface>(RUNTIME_MAPPING);
            }
            catch
            {
                return default(TInterface);
            }
        }

        #endregion
    }
}
