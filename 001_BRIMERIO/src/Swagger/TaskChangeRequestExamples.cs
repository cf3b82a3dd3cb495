/*
 * Supplies sample TaskChangeRequest bodies for the API documentation through IExamplesProvider,
 * one provider per way a task change can be reported. All five share the same task ID, location,
 * operator and operator code, a fixed next inspection date, an empty work group and empty item and
 * expertise fields. They differ only in ResultCode and ResultText, and each call to GetExamples
 * builds a new object.
 */
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Request;
using Swashbuckle.AspNetCore.Filters;

namespace BRIMERIO.Swagger;

/// <summary>
/// Its ResultText is string.Empty rather than null, like the other empty fields.
/// </summary>
public class ActiveTaskRequestExample : IExamplesProvider<TaskChangeRequest>
{
    public TaskChangeRequest GetExamples()
    {
        // Unknown with empty result text shows a task still running.
        return new TaskChangeRequest
        {
            TaskId = "AWNTXEM070",
            RealLocation = "MyEquip1",
            RealOperator = "Mad Max",
            RealWorkGroup = "",
            RealOperatorCode = "MM",
            ResultCode = ResultCode.Unknown,
            ResultText = string.Empty,
            NextInspection = new DateTime(2025, 5, 3),
            ItemNumber = string.Empty,
            ItemUnit = ItemUnit.Unknown,
            ExpertiseNumber = string.Empty,
            ExpertsName = string.Empty
        };
    }
}

/// <summary>
/// Differs from ActiveTaskRequestExample only in ResultCode and ResultText.
/// </summary>
public class AbortTaskRequestExample : IExamplesProvider<TaskChangeRequest>
{
    public TaskChangeRequest GetExamples()
    {
        // Aborted is the code shown for a task stopped by the operator.
        return new TaskChangeRequest
        {
            TaskId = "AWNTXEM070",
            RealLocation = "MyEquip1",
            RealOperator = "Mad Max",
            RealWorkGroup = "",
            RealOperatorCode = "MM",
            ResultCode = ResultCode.Aborted,
            ResultText = "Aborted by operator",
            NextInspection = new DateTime(2025, 5, 3),
            ItemNumber = string.Empty,
            ItemUnit = ItemUnit.Unknown,
            ExpertiseNumber = string.Empty,
            ExpertsName = string.Empty
        };
    }
}

/// <summary>
/// Shares ResultCode Ok with the finish and not-solved samples, so ResultText is the only field
/// that sets this case apart from them.
/// </summary>
public class InterruptTaskRequestExample : IExamplesProvider<TaskChangeRequest>
{
    public TaskChangeRequest GetExamples()
    {
        // This sample uses Ok as its result code, with the result text marking the
        // interruption.
        return new TaskChangeRequest
        {
            TaskId = "AWNTXEM070",
            RealLocation = "MyEquip1",
            RealOperator = "Mad Max",
            RealWorkGroup = "",
            RealOperatorCode = "MM",
            ResultCode = ResultCode.Ok,
            ResultText = "Interrupted by operator",
            NextInspection = new DateTime(2025, 5, 3),
            ItemNumber = string.Empty,
            ItemUnit = ItemUnit.Unknown,
            ExpertiseNumber = string.Empty,
            ExpertsName = string.Empty
        };
    }
}

public class FinishTaskRequestExample : IExamplesProvider<TaskChangeRequest>
{
    /// <summary>
    /// Successful completion: ResultCode Ok with a text saying all tests passed.
    /// </summary>
    public TaskChangeRequest GetExamples()
    {
        return new TaskChangeRequest
        {
            TaskId = "AWNTXEM070",
            RealLocation = "MyEquip1",
            RealOperator = "Mad Max",
            RealWorkGroup = "",
            RealOperatorCode = "MM",
            ResultCode = ResultCode.Ok,
            ResultText = "All tests passed",
            NextInspection = new DateTime(2025, 5, 3),
            ItemNumber = string.Empty,
            ItemUnit = ItemUnit.Unknown,
            ExpertiseNumber = string.Empty,
            ExpertsName = string.Empty
        };
    }
}

/// <summary>
/// ResultCode is Ok here as in the finish sample; only ResultText tells that the problem remains.
/// </summary>
public class NotSolvedTaskRequestExample : IExamplesProvider<TaskChangeRequest>
{
    public TaskChangeRequest GetExamples()
    {
        // Written with an empty argument list before the initializer, which builds the same object
        // as the other samples' form.
        return new TaskChangeRequest()
        {
            TaskId = "AWNTXEM070",
            RealLocation = "MyEquip1",
            RealOperator = "Mad Max",
            RealWorkGroup = "",
            RealOperatorCode = "MM",
            ResultCode = ResultCode.Ok,
            ResultText = "Tests finished, but problem not solved",
            NextInspection = new DateTime(2025, 5, 3),
            ItemNumber = string.Empty,
            ItemUnit = ItemUnit.Unknown,
            ExpertiseNumber = string.Empty,
            ExpertsName = string.Empty
        };
    }
}
