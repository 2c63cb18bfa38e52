// Stand-in for Unity Analytics (UnityEngine.Analytics), not the real service: an event is printed.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            System.Console.WriteLine("Analytics event " + customEventName);
        }
    }
}
