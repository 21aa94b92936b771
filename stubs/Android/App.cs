// Stand-in for the Android host (Mono.Android's Android.App): only the members this game calls.
// Its Main does what Android does at launch: it creates the activity marked
// [Activity(MainLauncher = true)] and calls its OnCreate.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void SetContentView(View view)
        {
            ContentView = view;
        }

        /// <summary>
        /// Starts the main launcher activity of the program, as Android does when its icon is tapped.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Type main = Assembly.GetExecutingAssembly().GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(main);
            activity.OnCreate(null);
        }
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }
}
