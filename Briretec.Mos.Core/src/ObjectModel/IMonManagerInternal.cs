/*
 * Internal extension of IMonManager that adds one Fill method taking MonJsonData.
 */
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;
using PostSharp.Patterns.Contracts;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// MonManager
    /// </summary>
    internal interface IMonManagerInternal : IMonManager
    {
        void Fill(MonJsonData data);
    }
}
