// Stand-in for the Android host (Mono.Android's Android.Content, Android.OS, Android.Views,
// Android.Runtime and MonoGame's AndroidGameActivity): only the members this game calls.
// StartActivity prints the intent on standard output in place of Android's share sheet.
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }

    public enum ScreenOrientation { Unspecified, Landscape, Portrait }

    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Context
    {
        public void StartActivity(Intent intent)
        {
            // A chooser carries the intent the user picks a target for.
            Intent shared = intent.Action == Intent.ActionChooser ? intent.Target : intent;
            Console.WriteLine("{0} {1}: {2}", shared.Action, shared.Type, shared.GetStringExtra(Intent.ExtraText));
        }
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public string Action { get; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        internal Intent Target { get; private set; }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value : null;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            // This stub stores the title under ExtraText and keeps the target in a property.
            // Android's createChooser puts the target in the chooser's intent extra and the title
            // in its title extra.
            return new Intent(ActionChooser) { Target = target }.PutExtra(ExtraText, title);
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Does nothing in this stub, whereas in Xamarin.Android it refreshes the app's generated
        /// resource ids.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
    }
}
