/*
 * Prototype of a PostgreSQL store provider that carries the write buffer size alongside the
 * standard SQL prototype state. Snapshotting a provider copies its buffer size in; rebuilding asks
 * the store manager to create the provider, then fills it.
 */
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.StandardSql;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Pgsql
{
	public sealed class MonPgsqlStoreProviderPrototype : MonStandardSqlStoreProviderPrototype<MonPgsqlStoreProvider>, IMonPgsqlStoreProviderPrototype
	{
		private int _writeBufferSize;


		/// <summary>
		/// Copies the buffer size from the provider being snapshotted.
		/// </summary>
		internal MonPgsqlStoreProviderPrototype(MonPgsqlStoreProvider original, MonPrototypeSettings settings)
			: base(original, settings)
		{
			WriteBufferSize = original.WriteBufferSize;
		}

		[JsonConstructor]
		private MonPgsqlStoreProviderPrototype(
			MonTextId originalId,
			IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings
		)
			: base(originalId, childPrototypes, settings)
		{
		}

		/// <summary>
		/// Creation is delegated to the owning store manager.
		/// </summary>
		protected override MonPgsqlStoreProvider CreateObject(MonStoreManager owner, MonTextId newId, MonInstanceOptions options)
		{
			return owner.CreateStoreProviderInternal<MonPgsqlStoreProvider>(newId, options);
		}

		/// <summary>
		/// Base state is filled first, then the buffer size is copied onto the new provider.
		/// </summary>
		protected override void Fill(MonPgsqlStoreProvider newObject)
		{
			base.Fill(newObject);
			newObject.WriteBufferSize = WriteBufferSize;
		}

		public int WriteBufferSize
		{
			get => _writeBufferSize;
			set => _writeBufferSize = value;
		}
	}
}
