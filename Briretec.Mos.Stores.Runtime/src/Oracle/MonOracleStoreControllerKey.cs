/*
 * Holds an integer id as a controller key; only the constructor assigns it.
 */
namespace Briretec.Mos.Stores.Runtime.Oracle;


public sealed class MonOracleStoreControllerKey : Briretec.Mos.Core.Stores.Runtime.MonTSSControllerKey {

    public MonOracleStoreControllerKey(int id) {

		Id = id;
	}


	public int Id { get; private set; }

}
