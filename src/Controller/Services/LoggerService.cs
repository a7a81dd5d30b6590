using System;

namespace RalriNia.Controller.Services
{
    public static class LoggerService
    {
        public static void LogError(Exception ex, string message) { }
        public static void LogError(string message) { }
        public static void LogInfo(string message) { }
    }
}
