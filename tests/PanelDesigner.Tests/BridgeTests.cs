/*
 * Tests the bridge services through their manager interfaces. OpenBridge keys a local services
 * object into a small provider, starts it, then builds PVcBridgeServices over that same provider.
 * StartBridge also creates a new application, and each test gets its own fresh bridge this way.
 * Because one PVcBridgeServices object implements every manager interface, each test simply casts
 * it to the interface it checks: screens, tags, opening applications or security rights.
 * ProjectOrganizerTests calls OpenBridge too, when it wants a bridge with no application yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALROTIX.CommonLibrary.Designtime.Events;
using JALROTIX.CommonLibrary.Runtime.TagManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Services;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The bridge services over the engine stand-in, wired as the bridge package wires them.</summary>
    public class BridgeTests
    {
        /// <summary>
        /// Dictionary-backed provider: a service is found only under the exact type it was stored
        /// under, and any other type gives null.
        /// </summary>
        private class Provider : IServiceProvider
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

            public object GetService(Type serviceType)
            {
                object service;
                return Services.TryGetValue(serviceType, out service) ? service : null;
            }
        }

        internal static PVcBridgeServices StartBridge()
        {
            PVcBridgeServices bridge = OpenBridge();
            int appId;
            // The new application's id is not needed; the call only has to succeed so screens and
            // tags have an application to go into.
            Assert.True(((IPVcApplicationManager)bridge).CreateNewApplication(out appId));
            return bridge;
        }

        /// <summary>The bridge services over the engine, with no application open yet.</summary>
        internal static PVcBridgeServices OpenBridge()
        {
            var provider = new Provider();
            var local = new PVcBridgeServicesLocal(provider);
            // The local services are keyed under SPVcBridgeServicesLocal in the same provider that
            // PVcBridgeServices receives below.
            provider.Services[typeof(SPVcBridgeServicesLocal)] = local;
            Assert.True(((IPVcLocalServices)local).StartBridge());
            return new PVcBridgeServices(provider);
        }

        [Fact]
        public void ScreensAndTagsAddedToAnApplicationReadBack()
        {
            PVcBridgeServices bridge = StartBridge();
            IPVcScreenManager screens = bridge;
            IPVcTagManager tags = bridge;

            // Subscribed after StartBridge, so only the two screens created below are counted, not
            // the new application's own first screen.
            var added = new List<ScreenEventArgs>();
            ((IPVcEventPublisher)bridge).SubscribePVcScreenManagerEvent<ScreenEventArgs>(PVcScreenManagerEventType.ScreenAdded, (s, e) => added.Add(e));

            int first, second;
            Assert.True(screens.CreateScreen(out first));
            Assert.True(screens.CreateScreen(out second));
            string name;
            int number;
            Assert.True(screens.GetScreen(second, out name, out number));
            Assert.Equal(3, number); // after the new application's first screen
            Assert.Equal(2, added.Count);

            // No name is set here; the read-back check below expects the bridge to have given the
            // tag a non-empty one.
            var tag = new ExternalTag { DataType = 3, Controller = "PLC1" };
            int tagId;
            Assert.True(tags.AddExternalTag(tag, out tagId));
            Assert.True(tags.SetExternalTagProperty(tagId, "Address", "N7:0"));
            List<ExternalTag> list;
            Assert.True(tags.GetExternalTags(out list));
            ExternalTag read = list.Single(t => t.Id == tagId);
            Assert.Equal("N7:0", read.Address);
            Assert.Equal("PLC1", read.Controller);
            Assert.False(string.IsNullOrEmpty(read.Name));
        }

        [Fact]
        public void DeletedScreenIsGone()
        {
            IPVcScreenManager screens = StartBridge();
            int id;
            Assert.True(screens.CreateScreen(out id));
            string name;
            int number;
            Assert.True(screens.GetScreen(id, out name, out number));
            // DeleteScreen needs the screen's number and name as well as its id, so they are read
            // back with GetScreen first.
            Assert.True(screens.DeleteScreen(id, number, name));
            List<JALROTIX.CommonLibrary.Runtime.Device> all;
            Assert.True(screens.GetScreens(out all));
            Assert.DoesNotContain(all, d => d.Id == id);
        }

        [Fact]
        public void OpeningAnApplicationTheEngineDoesNotHoldFails()
        {
            IPVcApplicationManager apps = StartBridge();
            int appId;
            // An unknown application name shows up as a false return, not as an exception.
            Assert.False(apps.OpenExistingApplication("NoSuchApplication", out appId));
        }

        [Fact]
        public void RightListReadsBackInOneCase()
        {
            IPVcSecurityManager security = StartBridge();
            Assert.True(security.SetRightList(new List<string> { "Operator", "Maint" }));
            var rights = new List<string>();
            Assert.True(security.GetRightList(ref rights));
            // Mixed-case rights come back upper-cased, in the order they were set.
            Assert.Equal(new[] { "OPERATOR", "MAINT" }, rights);
        }
    }
}
