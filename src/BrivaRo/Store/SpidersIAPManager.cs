/*
 * Supplies the store's purchase provider by adding a UnityIAPProvider component to this object;
 * Instance casts the base IAPManager singleton to this type.
 */
namespace BrivaRo.Store
{
    class SpidersIAPManager : IAPManager
    {
        public SpidersIAPManager Instance
        {
            get { return (SpidersIAPManager)(IAPManager.Instance); }
        } // Instance

        protected override IAPProvider CreateIAPProvider()
        {
            IAPProvider lProvider = null;
            lProvider = gameObject.AddComponent<UnityIAPProvider>();
            return lProvider;
        } // CreateIAPProvider
    } // SpidersIAPManager
}
