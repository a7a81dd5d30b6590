namespace RalriNia.Controller.Services
{
    public static class LocService
    {
        public static string GetString(string key) => key;
    }
}
