/*
 * Stores and loads the unlock string as the REG value under a per-program key in the Windows
 * registry. The current-user copy is always written and is read first. The local-machine copy is
 * written only under a site license and read only when the current-user value is empty.
 */
using System;
using Microsoft.Win32;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core.Unlock
{
    public class RegistryConfettiRepository : IConfettiRepository
    {
        public string Load()
        {
            string confetti = GetRegistryKey(Microsoft.Win32.Registry.CurrentUser)
                              .GetValue("REG", string.Empty)
                              .ToString();

            try
            {
                if (string.IsNullOrEmpty(confetti))
                {
                    // The machine key is opened read-only and not created. Access errors, and a
                    // missing key that makes the OpenSubKey chain hit null, end in the catches
                    // below and leave the empty value to be returned.
                    confetti = GetRegistryKey(Microsoft.Win32.Registry.LocalMachine, true)
                               .GetValue("REG", string.Empty)
                               .ToString();
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Console.WriteLine("Немає прав доступу до HKEY_LOCAL_MACHINE: " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Інша помилка: " + ex.Message);
            }

            return confetti;
        }

        public void Save(string confetti)
        {
            // пробуємо записати в пользователя (працює для всіх)
            GetRegistryKey(Microsoft.Win32.Registry.CurrentUser)
             .SetValue("REG", confetti);

            // пробуємо записати в LocalMachine (може не бути прав)
            if (UnlockManager.Instance.IsSiteLicense)
            {
                try
                {
                    GetRegistryKey(Microsoft.Win32.Registry.LocalMachine)
                     .SetValue("REG", confetti);
                }
                catch (System.Security.SecurityException)
                {
                    // Rethrows with a new message only; the current-user value has already been
                    // saved by then.
                    throw new System.Security.SecurityException("Недостатньо прав для запису в реєстр LocalMachine.");
                }
            }
        }

        /// <summary>
        /// Family FAA and any unknown family share one folder name, and FCC uses its own. When
        /// readOnly is false, every level is created if missing and opened for writing.
        /// </summary>
        private RegistryKey GetRegistryKey(RegistryKey rootKey, bool readOnly = false)
        {
            string program;
            switch (Setting.FamilyName)
            {
                case "FAA":
                    program = "GroundSchool";
                    break;

                case "FCC":
                    program = "CylaVan FCCHAMEXAM";
                    break;

                default:
                    program = "GroundSchool";
                    break;
            }

            if (readOnly)
            {
                return rootKey.OpenSubKey("SOFTWARE")
                              .OpenSubKey("VB and VBA Program Settings")
                              .OpenSubKey(program)
                              .OpenSubKey("REG");
            }

            return rootKey.CreateSubKey("SOFTWARE")
                          .CreateSubKey("VB and VBA Program Settings")
                          .CreateSubKey(program)
                          .CreateSubKey("REG");
        }
    }
}
