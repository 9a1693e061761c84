// Stands in for Firebase Analytics (Firebase.Analytics): events, screens and user properties are written to the log.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Events only reach the Unity log in this stub; the real FirebaseAnalytics records them
        /// and uploads them to Analytics.
        /// </summary>
        public static void LogEvent(string name)
        {
            Debug.Log("[Analytics] event " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Debug.Log("[Analytics] event " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("[Analytics] event " + name + " " + string.Join(" ", parameters.Select(p => p.name + "=" + p.value)));
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("[Analytics] screen " + screenName + " (" + screenClass + ")");
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("[Analytics] user property " + name + "=" + property);
        }
    }
}
