// Stand-in for the Tango SDK (TangoSDK.SessionFactory): hands out the one session.
namespace TangoSDK
{
    public static class SessionFactory
    {
        private static Session session;

        public static Session getSession()
        {
            if (session == null)
                session = new Session();
            return session;
        }
    }
}
