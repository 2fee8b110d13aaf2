// Stand-in for Xamarin.Forms.Platform.Android's Forms class (the Android platform is not served
// here): Forms.Init sets Device.PlatformServices (main thread = the SynchronizationContext that
// is current when Init runs, the UI loop), Device.Info from the phone's display, the idiom and
// flags, the ISystemResourcesProvider, and registers every [assembly: Dependency] and
// [assembly: ExportRenderer] in the app's assemblies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AContext = Android.Content.Context;
using Bundle = Android.OS.Bundle;

namespace Xamarin.Forms
{
    /// <summary>Marks a renderer for an element type: [assembly: ExportRenderer(typeof(View), typeof(Renderer))].</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        static IReadOnlyList<string> s_flags = new string[0];

        /// <summary>The activity that Init was called with.</summary>
        public static AContext Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>Flags for Device.Flags, applied by the next Init.</summary>
        public static void SetFlags(params string[] flags)
        {
            s_flags = flags.ToList().AsReadOnly();
        }

        public static void Init(AContext activity, Bundle bundle)
        {
            var mainContext = SynchronizationContext.Current;
            if (mainContext == null)
            {
                throw new InvalidOperationException("Forms.Init must run on the UI loop: no SynchronizationContext is installed.");
            }
            Context = activity;
            LoadReferences(activity.GetType().Assembly, new HashSet<string>());

            Device.PlatformServices = new AndroidPlatformServices(mainContext);
            Ticker.SetDefault(null);
            Device.Info = new AndroidDeviceInfo(activity.Resources.DisplayMetrics);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(s_flags);

            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        /// <summary>
        /// Loads the app's assemblies (those the activity's assembly references, all the way
        /// down), as an Android app has them all loaded at start, so that GetAssemblies finds
        /// their Dependency and ExportRenderer attributes.
        /// </summary>
        static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (name.Name.StartsWith("System") || name.Name == "netstandard" || name.Name == "mscorlib" || !seen.Add(name.Name))
                {
                    continue;
                }
                try
                {
                    LoadReferences(Assembly.Load(name), seen);
                }
                catch (Exception)
                {
                    // A reference that is not shipped with the app is not loaded on the phone either.
                }
            }
        }
    }
}
