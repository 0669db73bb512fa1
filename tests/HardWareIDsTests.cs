using System;
using System.IO;
using Xunit;

namespace FeatureTrack.AI.Tests
{
    // The WMI stand-in reads the instances file that WMI_INSTANCES names, so these tests don't run beside each other
    [Collection("WMI")]
    public class HardWareIDsTests
    {
        /// <summary>
        /// Uses one fixed temp file, so each call replaces every instance that an earlier call
        /// wrote.
        /// </summary>
        internal static void WriteInstances(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "FeatureTrack.AI.Tests.wmi");
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("WMI_INSTANCES", path);
        }

        [Fact]
        public void WmiGettersJoinEachInstanceAndSkipThoseLackingTheProperty()
        {
            // The Processor line with only Caption lacks Name and drops out, giving CPU A;CPU B;.
            // GPU B has no DriverVersion, so the drivers give just 1.0;.
            WriteInstances("Win32_BIOS\tSerialNumber=S1",
                "Win32_Processor\tName=CPU A", "Win32_Processor\tCaption=no name", "Win32_Processor\tName=CPU B",
                "Win32_VideoController\tName=GPU A\tDriverVersion=1.0", "Win32_VideoController\tName=GPU B",
                "Win32_DisplayControllerConfiguration\tName=GPU A");

            Assert.Equal("S1;", HardWareIDs.GetBIOSSerialNumber());
            Assert.Equal("CPU A;CPU B;", HardWareIDs.GetProcessorModels());
            Assert.Equal("GPU A;GPU B;", HardWareIDs.GetGPUModels());
            Assert.Equal("1.0;", HardWareIDs.GetGPUDrivers());
            Assert.Equal("GPU A;", HardWareIDs.GetGPUActive());
        }

        [Fact]
        public void HashedUserIDIsLowerCasedSha1HexOfTheBiosSerial()
        {
            WriteInstances("Win32_BIOS\tSerialNumber=S1");
            string hashed = UserInfo.HashedUserID();
            Assert.Matches("^[0-9a-f]{40}$", hashed);

            WriteInstances("Win32_BIOS\tSerialNumber=s1");
            Assert.Equal(hashed, UserInfo.HashedUserID());

            WriteInstances("Win32_BIOS\tSerialNumber=S2");
            Assert.NotEqual(hashed, UserInfo.HashedUserID());
        }

        [Fact]
        public void DisplayResolutionsGivePrimaryScreenBounds()
        {
            Assert.Matches(@"^\(Primary\): \{X=0,Y=0,Width=\d+,Height=\d+\};$", HardWareIDs.GetDisplayResolutions());
        }
    }
}
