namespace MXPBridge
{
    internal class MXPB_SplashWorker
        {
        public MXPB_SplashWorker()
            {
            }
        }
}
