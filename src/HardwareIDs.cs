/*
 * Builds plain-text descriptions of the machine's hardware for other code to read, using WMI
 * queries through System.Management and the Windows Forms screen list. The five WMI methods each
 * enumerate every instance of one WMI class, read one named property, and append its text followed
 * by a semicolon. Two graphics adapters therefore give "A;B;", and a class with no instances gives
 * an empty string. All methods are static and share no state, so they can be called in any order.
 */
using System.Management;
using System.Windows.Forms;

// Helper class for fetching hardware ID's such as video card model, drivers, etc.
namespace FeatureTrack.AI
{
    public class HardWareIDs
    {
        // Obtain the BIOS serial number
        public static string GetBIOSSerialNumber()
        {
            string info = "";

            ManagementClass mc = new ManagementClass("Win32_BIOS");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                PropertyData SerialNumber = mo.Properties["SerialNumber"];
                // Instances whose property value is null are skipped, because calling ToString on
                // it would throw; they add nothing, not even a separator.
                if (SerialNumber.Value != null)
                    info += SerialNumber.Value.ToString() + ";";
            }
            // The result keeps a trailing semicolon, and is empty when no instance reported a
            // serial number.
            return info;
        }

        // Obtain the model(s) of your processor(s)
        public static string GetProcessorModels()
        {
            string info = "";

            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                PropertyData ProcessorModel = mo.Properties["Name"];
                if (ProcessorModel.Value != null)
                    info += ProcessorModel.Value.ToString() + ";";
            }

            return info;
        }

        // Obtain the model(s) of your graphics card(s)
        public static string GetGPUModels()
        {
            string info = "";

            ManagementClass mc = new ManagementClass("Win32_VideoController");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                PropertyData gpuModel = mo.Properties["Name"];
                if (gpuModel.Value != null)
                    info += gpuModel.Value.ToString() + ";";
            }

            return info;
        }

        // Obtain the driver(s) of your graphics card(s)
        public static string GetGPUDrivers()
        {
            string info = "";

            // Enumerates the same class as GetGPUModels, so drivers line up with models by
            // position only when neither property was null on any adapter.
            ManagementClass mc = new ManagementClass("Win32_VideoController");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                PropertyData gpuDriver = mo.Properties["DriverVersion"];
                if (gpuDriver.Value != null)
                    info += gpuDriver.Value.ToString() + ";";
            }

            return info;
        }

        // Obtain which graphics card(s) is/are actively being used (if dedicated GPUs are available for intensive tasks)
        public static string GetGPUActive()
        {
            string info = "";

            ManagementClass mc = new ManagementClass("Win32_DisplayControllerConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                PropertyData gpuActive = mo.Properties["Name"];
                if (gpuActive.Value != null)
                    info += gpuActive.Value.ToString() + ";";
            }

            return info;
        }

        // Obtain the resolution(s) of the display(s)
        public static string GetDisplayResolutions()
        {
            string info = "";

            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Primary)
                    info += "(Primary)";
                else
                    info += "(Secondary)";
                // Bounds prints through Rectangle.ToString, so a 1920x1080 primary screen at the
                // origin adds "(Primary): {X=0,Y=0,Width=1920,Height=1080};".
                info += ": " + screen.Bounds + ";";
            }

            return info;
        }
    }
}
