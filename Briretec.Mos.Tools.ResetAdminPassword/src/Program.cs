/*
 * Console tool that asks for confirmation, checks that the SQLite database file exists under the
 * application's base directory, then resets the administrator password and reports the outcome.
 */
using System;
using System.IO;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Server.Data;

namespace Briretec.Mos.Tools.ResetAdminPassword {
    class Program {
        static void Main(string[] args) {
            MonJsonTypeBinder.CreateOrNothing();
            Console.WriteLine("Do you want to reset administrator password? (y/n)");
            // ReadLine returns null at end of input, so answer may be null and the tool then exits
            // without doing anything.
            var answer = Console.ReadLine()?.Trim();
            // Only "y" or "yes", in any letter case after trimming, proceeds.
            if(answer?.ToLowerInvariant() == "y" || answer?.ToLowerInvariant() == "yes") {
                try {
                    var basedir = AppDomain.CurrentDomain.BaseDirectory;
                    if(basedir == null) throw new InvalidOperationException("Can't get base directory");
                    var dbFile = Path.Combine(basedir, MonSQLiteMiddleware.DefaultFilePath);
                    // Checked first so a missing database is reported with its full path.
                    if(!File.Exists(dbFile)) throw new InvalidOperationException("The file does not exist (" + dbFile + ").");
                    // Receives the base directory, not the combined file path.
                    MonSQLiteMiddleware.ResetAdminPassword(basedir);
                    Console.WriteLine("The administrator's password has been successfully reset.");
                } catch(Exception ex) {
                    // Formatting the exception prints its type, message and stack trace.
                    Console.WriteLine("Unable to reset password. {0}", ex);
                }
                Console.WriteLine("Press any key to exit...");
                // Keeps the window open until a line is entered.
                Console.ReadLine();
            }
        }
    }
}
