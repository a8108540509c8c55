/*
 * Describes how a save is recorded: a server id, a user name, a hint text and two flags. The
 * constructor is private, so callers use one of five factory methods, each fixing the user name,
 * hint and flags for one kind of save.
 */
using System;

namespace Briretec.Mos.Server.Data
{

    public class MonSaveDataOptions
    {
        private MonSaveDataOptions(Guid serverUuid, string userName, string hint, bool replaceOrCreateSchema, bool rewrite)
        {
            // An empty Guid throws, so every instance holds a non-empty server id.
            if (serverUuid == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException(nameof(serverUuid));
            }

            ServerUuid = serverUuid;

            UserName = userName;

            Hint = hint;

            ReplaceOrCreateSchema = replaceOrCreateSchema;

            Rewrite = rewrite;
        }

        public static MonSaveDataOptions Migration(Guid serverUuid) => new MonSaveDataOptions(serverUuid, "_server", "migration to sqlite", true, false);

        public static MonSaveDataOptions Initiation(Guid serverUuid) => new MonSaveDataOptions(serverUuid, "_server", "initial state", true, false);

        public static MonSaveDataOptions Upload(Guid serverUuid) => new MonSaveDataOptions(serverUuid, "_server", "upload config", true, false);

        /// <summary>
        /// Only Commit takes the user name from the caller and sets ReplaceOrCreateSchema false;
        /// the other four use the fixed "_server" name.
        /// </summary>
        public static MonSaveDataOptions Commit(string userName, Guid serverUuid) => new MonSaveDataOptions(serverUuid, userName, "commit", false, false);

        /// <summary>
        /// The only factory that sets Rewrite true.
        /// </summary>
        public static MonSaveDataOptions NewOptions(Guid serverUuid) => new MonSaveDataOptions(serverUuid, "_server", "options has been changed", true, true);

        public Guid ServerUuid { get; }

        public string UserName { get; }

        public string Hint { get; }

        public bool ReplaceOrCreateSchema { get; }

        public bool Rewrite { get; }
    }

}
