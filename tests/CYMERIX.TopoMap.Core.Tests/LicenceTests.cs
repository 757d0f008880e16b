/*
 * Checks that TopoSettings reports the free plan for a missing, empty or invented licence key. It
 * also checks that its licence clock never returns a time earlier than the value it last stored,
 * and that it stores each reading back.
 */
using System;
using CYMERIX.TopoMap.Core.Settings;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void NoKeyAndAnyMadeUpKeyLeaveTheFreePlan()
        {
            // Null, empty and two made-up keys of different shapes must all give a non-commercial
            // state with no normalized or effective key.
            foreach (string key in new[] { null, "", "PRO-1234-5678-ABCD", "eyJwbGFuIjoiUHJvIn0.c2ln" })
            {
                var settings = new TopoSettings { LicenseKey = key };
                var state = settings.CommercialLicense();
                Assert.False(state.Commercial);
                Assert.Null(state.NormalizedKey);
                Assert.Null(settings.EffectiveLicenseKey());
            }
        }

        [Fact]
        public void LicenceClockNeverMovesBack()
        {
            long ahead = DateTime.UtcNow.AddDays(30).Ticks;
            var settings = new TopoSettings { LicenseClockTicks = ahead };
            Assert.Equal(ahead, settings.Now().Ticks);
            Assert.Equal(ahead, settings.LicenseClockTicks);

            // With a stored clock 30 days behind, Now returns the real current UTC time and writes
            // it back, so the stored value only moves forward.
            long behind = DateTime.UtcNow.AddDays(-30).Ticks;
            settings = new TopoSettings { LicenseClockTicks = behind };
            DateTime before = DateTime.UtcNow;
            DateTime now = settings.Now();
            Assert.InRange(now, before, DateTime.UtcNow);
            Assert.Equal(now.Ticks, settings.LicenseClockTicks);
            Assert.Equal(DateTimeKind.Utc, now.Kind);
        }
    }
}
