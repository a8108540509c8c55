/*
 * Names the progress-report stages; Undefined is zero, so it is the enum's default value.
 */
namespace Briretec.Mos.Core {
	public enum MonProgressReportStage {
		Undefined,

		BEGIN_ACTION,
		PROJCONFIG_UPDATE,
		DATAFILE_SAVE,
		DATAFILE_MIGRATION,
		RUNTIME_PROTOTYPE,
		RUNTIME_KILL,
		RUNTIME_STRUCTURE,
	    RUNTIME_PREPARE,
		RUNTIME_RUN,
    }
}
