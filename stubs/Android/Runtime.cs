// Stand-in for the Android runtime (Mono.Android): activity, context, intent, resources of a phone-like
// device (1080x2340 px, density 2.75). Only the members GradskoOko's Droid head calls.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.OS
{
    public sealed class Bundle
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Density { get; internal set; }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// Ids of the dimensions the device knows, by "package:type/name", and their sizes in pixels.
        private static readonly Dictionary<string, (int Id, int Pixels)> _dimens = new Dictionary<string, (int, int)>
        {
            ["android:dimen/status_bar_height"] = (0x01050000, 66),
            ["android:dimen/action_bar_default_height"] = (0x01050001, 154)
        };

        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics { Density = 2.75f };

        /// <summary>
        /// 0 when the resource does not exist, as on Android.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return _dimens.TryGetValue($"{defPackage}:{defType}/{name}", out var dimen) ? dimen.Id : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            foreach (var dimen in _dimens.Values)
            {
                if (dimen.Id == id)
                {
                    return dimen.Pixels;
                }
            }
            throw new InvalidOperationException($"Resource ID #0x{id:x} not found");
        }
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public Res.Resources Resources { get; } = new Res.Resources();

        /// <summary>
        /// Raised for every intent started; the host shows what would open.
        /// </summary>
        public static event Action<Intent> ActivityStarted;

        public void StartActivity(Intent intent)
        {
            ActivityStarted?.Invoke(intent);
        }
    }

    public class Intent
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Raised once when the activity finishes; the host ends.
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// What Android does to start the activity: the host calls it on the main loop.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                Finished?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }
}

namespace Android.Views
{
    public class View
    {
    }

    public class GestureDetector
    {
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Xamarin.Android copies library resource ids into the app's Resource class here; this
        /// device has no compiled resources, so the ids stay as generated.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
