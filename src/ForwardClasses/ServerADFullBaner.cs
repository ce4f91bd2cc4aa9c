using TalriNix.SDK.Components;

namespace TalriNix.SDK.ForwardClasses
{
    public class ServerADFullBaner : ServerADSmallBaner
    {
        public ServerADFullBaner(BanersCmp factoryObject) : base(factoryObject, ServerAD.BannerType.BANNER_TYPE_FULLSCREEN) { }
    }
}
