namespace BrivaRo.Store
{
    /// <summary>
    /// Scene singleton that owns the in-app purchase provider; a subclass picks the provider.
    /// </summary>
    public abstract class IAPManager : SingletonMonoBehaviour<IAPManager>
    {
        public IAPProvider Provider
        {
            get;
            private set;
        } // Provider

        public override void Awake()
        {
            base.Awake();

            Provider = CreateIAPProvider();
        } // Awake

        protected abstract IAPProvider CreateIAPProvider();
    } // IAPManager
}
