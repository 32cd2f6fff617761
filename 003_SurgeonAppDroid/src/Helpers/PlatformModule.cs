/*
 * Autofac module that registers a single prebuilt AndroidNavigationService instance, plus the
 * listed device, SQLite, analytics and file-system types as single instances, all exposed through
 * the interfaces they implement.
 */
using System.Reflection;
using Lorlatro.Common.Interfaces;
using Autofac;
using Autofac.Core;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Helpers
{
    public class PlatformModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            var navService = new AndroidNavigationService();
            builder.RegisterInstance(navService).AsImplementedInterfaces();

            builder.RegisterTypes(new[]
            { 
                typeof(IDevice), typeof(AndroidDevice),
                typeof(ISQLite), typeof(SQLiteClient),
                typeof(IAnalytics), typeof(AnalyticsTrackers),
                typeof(ILocalFileSystem), typeof(LocalFileSystem)
            }).AsImplementedInterfaces().SingleInstance();
        }
    }
}
