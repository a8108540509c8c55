/*
 * Carries a history read stage and its query text builder to subscribers of the requester history
 * service's DebugStage event.
 */
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  using System;
  using System.Text;
  using Briretec.Mos.Core.Runtime.History;

  public class MonDebugStageEventArgs: EventArgs
  {
    public MonDebugStageEventArgs(MonReadHistoryStage stage, StringBuilder query)
    {
      Stage = stage;
      Query = query;
    }

    public MonReadHistoryStage Stage { get; }

    public StringBuilder Query { get; }
  }
}
