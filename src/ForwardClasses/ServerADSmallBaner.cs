using TalriNix.SDK.Components;
using TalriNix.SDK.Interfaces;
using TalriNix.SDK.UnitySDK;

namespace TalriNix.SDK.ForwardClasses
{
    public class ServerADSmallBaner : IBaners
    {
        protected BanersCmp factoryObject;
        private ServerAD.BannerType type;
        public ServerADSmallBaner(BanersCmp factoryObject) : this(factoryObject, ServerAD.BannerType.BANNER_TYPE_SIMPLE) { }
        protected ServerADSmallBaner(BanersCmp factoryObject, ServerAD.BannerType type)
        {
            this.factoryObject = factoryObject;
            this.type = type;
        }

        private ServerADUnity UnityBanner()
        {
            if (type == ServerAD.BannerType.BANNER_TYPE_SIMPLE) return factoryObject.UnitySmallBanner;
            return factoryObject.UnityFullBanner;
        }

        public void Enable()
        {
            Show();
        }

        public void Disable()
        {
            Hide();
        }

        public void Show()
        {
            if (Natives.Available()) ServerAD.play((int)type);
            else if (IsEnabled()) UnityBanner().isShowing = true;
        }

        public void Hide()
        {
            if (Natives.Available()) ServerAD.stop((int)type);
            else if (UnityBanner() != null) UnityBanner().isShowing = false;
        }

        public bool IsShowen()
        {
            if (Natives.Available()) return Natives.serverADGetBannerVisible(type);
            return UnityBanner() != null && UnityBanner().isShowing;
        }

        public bool IsEnabled()
        {
            if (type == ServerAD.BannerType.BANNER_TYPE_SIMPLE) return factoryObject.initedServerADSmallBaner_;
            return factoryObject.initedServerADFullBaner_;
        }
    }
}
