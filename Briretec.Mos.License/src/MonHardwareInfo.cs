using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Briretec.Mos.License.Properties;
using Microsoft.Win32;

namespace Briretec.Mos.License
{
   /// <summary>
   /// Computes the device id of this computer from its processor and the id its operating system
   /// gave it when installed.
   /// </summary>
   internal static class MonHardwareInfo
   {
      private const string CpuInfoPath = "/proc/cpuinfo";
      private static readonly string[] MachineIdPaths = { "/etc/machine-id", "/var/lib/dbus/machine-id" };

      /// <summary>
      /// The first 16 bytes of the SHA-256 hash of the hardware facts.
      /// </summary>
      /// <exception cref="PlatformNotSupportedException">The operating system or the hardware is not supported.</exception>
      public static MonDeviceId GetDeviceId()
      {
         string facts;
         if (OperatingSystem.IsLinux())
         {
            facts = GetLinuxProcessor() + "|" + GetLinuxMachineId();
         }
         else if (OperatingSystem.IsWindows())
         {
            facts = GetWindowsValue(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString") + "|" + GetWindowsValue(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
         }
         else
         {
            throw new PlatformNotSupportedException(Resources.Error_MonHardwareInfo_OsOrHardwarePlatformNotSupported);
         }

         byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(facts));
         return new MonDeviceId(Convert.ToHexString(hash, 0, 16));
      }

      /// <summary>
      /// The processor model: "model name" on x86, implementer and part on ARM.
      /// </summary>
      private static string GetLinuxProcessor()
      {
         var fields = File.ReadLines(CpuInfoPath)
            .Select(line => line.Split(':', 2))
            .Where(pair => pair.Length == 2)
            .Select(pair => (Key: pair[0].Trim(), Value: pair[1].Trim()))
            .ToLookup(pair => pair.Key, pair => pair.Value);

         string model = fields["model name"].FirstOrDefault();
         if (model == null && fields["CPU implementer"].Any() && fields["CPU part"].Any())
         {
            model = fields["CPU implementer"].First() + "/" + fields["CPU part"].First();
         }
         return model ?? throw new InvalidDataException(Resources.Error_MonLinuxx86x64HardwareInfo_BadCpuinfoFile);
      }

      private static string GetLinuxMachineId()
      {
         string path = MachineIdPaths.FirstOrDefault(File.Exists) ?? throw new PlatformNotSupportedException(Resources.Error_MonHardwareInfo_OsOrHardwarePlatformNotSupported);
         try
         {
            return File.ReadAllText(path).Trim();
         }
         catch (UnauthorizedAccessException ex)
         {
            throw new UnauthorizedAccessException(Resources.Error_MonLinuxx86x64HardwareInfo_AccessPermissionDenied, ex);
         }
      }

      private static string GetWindowsValue(string keyName, string valueName)
      {
         using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
         {
            return key?.GetValue(valueName) as string ?? throw new PlatformNotSupportedException(Resources.Error_MonHardwareInfo_OsOrHardwarePlatformNotSupported);
         }
      }
   }
}
