using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using SELDALOR.Logger;
using Xunit;

namespace Logger.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets its own appender.
        /// </summary>
        private readonly MemoryAppender appender_ = new MemoryAppender();

        public LoggerTests()
        {
            Hierarchy repository = (Hierarchy)LogManager.GetRepository(typeof(CCWLogger).Assembly);
            // Drops appenders and levels a previous test left before this appender is attached.
            repository.ResetConfiguration();
            BasicConfigurator.Configure(repository, appender_);
            // Debug lets every level reach the appender unless a test raises it.
            repository.Root.Level = Level.Debug;
        }

        private LoggingEvent[] Events()
        {
            return appender_.GetEvents();
        }

        [Fact]
        public void CCWLoggerWritesEachCallAtItsLevelUnderTheCallersName()
        {
            ICCWLogger logger = CCWLogger.GetLogger(typeof(LoggerTests));
            logger.DebugFormat("read {0} bytes", 12);
            logger.Info("connected");
            logger.WarnFormat("retry {0}", 2);
            logger.Error("failed");
            logger.FatalFormat("{0} lost", "link");

            LoggingEvent[] events = Events();
            Assert.Equal(new[] { Level.Debug, Level.Info, Level.Warn, Level.Error, Level.Fatal }, events.Select(e => e.Level));
            Assert.Equal(new[] { "read 12 bytes", "connected", "retry 2", "failed", "link lost" }, events.Select(e => e.RenderedMessage));
            Assert.All(events, e => Assert.Equal(typeof(LoggerTests).FullName, e.LoggerName));
        }

        [Fact]
        public void CCWLoggerKeepsBelowThresholdQuiet()
        {
            ((Hierarchy)LogManager.GetRepository(typeof(CCWLogger).Assembly)).Root.Level = Level.Warn;
            CCWLogger logger = CCWLogger.GetLogger(typeof(LoggerTests));

            Assert.False(logger.IsInfoEnabled);
            Assert.True(logger.IsErrorEnabled);
            logger.Debug("hidden");
            logger.Info("hidden");
            logger.Error("send failed");

            // Debug and Info fall below Warn and are dropped.
            Assert.Equal(Level.Error, Assert.Single(Events()).Level);
        }

        [Fact]
        public void DebugIfAppKeyWritesOnlyWhenTheSettingIsSet()
        {
            CCWLogger ccw = CCWLogger.GetLogger(typeof(LoggerTests));

            // Expects the test's application settings to define PacketTrace and not NoSuchSetting.
            ccw.DebugIfAppKey("ccw traced", "PacketTrace");
            ccw.DebugIfAppKey("ccw untraced", "NoSuchSetting");

            Assert.Equal(new[] { "ccw traced" }, Events().Select(e => e.RenderedMessage));
            Assert.All(Events(), e => Assert.Equal(Level.Debug, e.Level));
        }
    }
}
