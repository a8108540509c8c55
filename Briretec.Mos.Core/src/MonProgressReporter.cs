/*
 * Tracks the progress of a staged operation as a stage, a running operation count and the current
 * subjects, and renders them as multi-line text. SetCurrentStage resets the count and the
 * subjects. SetCurrentSubjects and UpdateOperationCount each add one to the count, so the count
 * restarts with every stage. GetDisplayText turns each subject into an id or a display name
 * through GetSubjectText and joins them with '/'.
 */
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core
{
    public class MonProgressReporter : IMonProgressReporter
    {
        ulong _operationCount;

        MonProgressReportStage _currentStage;

        IEnumerable<object> _currentSubjectList;

        public MonProgressReporter(MonProgressReportStage initialStage)
        {
            _currentStage = initialStage;
        }

        public void SetCurrentStage(MonProgressReportStage stage)
        {
            _currentStage = stage;
            // Changing the stage also clears the subject list, so GetDisplayText drops the Details
            // line until new subjects are set.
            _operationCount = 0;
            _currentSubjectList = null;
        }

        public void SetCurrentSubjects(params object[] subjectList)
        {
            _currentSubjectList = subjectList;
            // Setting subjects counts as one operation. For example, SetCurrentStage followed by
            // SetCurrentSubjects and then UpdateOperationCount gives Operation Count = 2.
            _operationCount = _operationCount + 1;
        }

        public void UpdateOperationCount()
        {
            _operationCount = _operationCount + 1;
        }

        /// <summary>
        /// Tracking objects are checked first, then reflection members, then runtime objects, which
        /// report their creator's id. Anything else, or null, yields null, and string.Join writes
        /// that as an empty segment.
        /// </summary>
        string GetSubjectText(object subject)
        {
            if (subject == null)
            {
                return null;
            }

            IMonTrackingObject trackingObj = subject as IMonTrackingObject;

            if (trackingObj != null)
            {
                return trackingObj.GetId().ToString();
            }

            {
                var memberInfo = subject as System.Reflection.MemberInfo;

                if (memberInfo != null)
                {
                    return memberInfo.GetDisplayName();
                }
            }

            {
                var runtimeObject = subject as IMonRuntimeObject;

                if (runtimeObject != null)
                {
                    return runtimeObject.GetCreator().GetId().ToString();
                }
            }

            return null;
        }

        public string GetDisplayText()
        {
            // The ?. makes a null list compare as false, so both a null list and an empty list
            // take the short form without Details.
            if (_currentSubjectList?.Any() == true)
            {
                return
                    $"Stage = {_currentStage}\r\nDetails = {string.Join('/', _currentSubjectList.Select(GetSubjectText))}\r\nOperation Count = {_operationCount}";
            }

            return $"Stage = {_currentStage}\r\nOperation Count = {_operationCount}";
        }
    }
}
