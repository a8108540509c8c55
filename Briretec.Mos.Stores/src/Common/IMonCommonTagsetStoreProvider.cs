/*
 * Adds seven boolean switches to the database store provider settings: six Add...Tag flags and
 * AutoDatabaseCreation. No defaults are declared here, so an implementer decides each starting
 * value.
 */
namespace Briretec.Mos.Stores.Common
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core.ObjectModel;

   public interface IMonCommonTagsetStoreProvider : IMonCommonDatabaseStoreProvider
   {
      bool AddServerUidTag { get; set; }
      bool AddStoreUidTag { get; set; }
      bool AddTimeSeriesUidTag { get; set; }
      bool AddTimeSeriesPathTag { get; set; }
      bool AddTimeSeriesCommentTag { get; set; }
      bool AutoDatabaseCreation { get; set; }
      bool AddHostnameTag { get; set; }
   }
}
