/*
 * Supplies sample TaskResponse bodies for the API documentation, one provider per task state. Each
 * GetExamples call builds a new object. It uses the current clock for LastModified and for any
 * real start or end time the state has reached, and the local taskDefaultDate for planned times
 * and for real times not reached. Properties a sample omits keep TaskResponse's own defaults, so
 * the samples differ in more than their state.
 */
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Response;
using Swashbuckle.AspNetCore.Filters;

namespace BRIMERIO.Swagger;

public class ActiveTaskStateExample : IExamplesProvider<TaskResponse>
{
    public TaskResponse GetExamples()
    {
        // Each provider declares its own copy of this fixed date; changing it means changing all
        // five.
        var taskDefaultDate = new DateTime(1111, 11, 11, 11, 11, 11);

        // An active task has a real start time, but its end time is taskDefaultDate; ResultCode,
        // ResultText and RealOperatorCode are not set here.
        return new TaskResponse
        {
            LastModified = DateTime.Now,
            TaskId = "AWNTXEM070",
            Position = 10,
            State = OrderState.Active,
            RealStartTime = DateTime.Now,
            RealEndTime = taskDefaultDate,
            TaskDescription = "Emission test on diesel vehicle",
            PlannedEndTime = taskDefaultDate,
            PlannedStartTime = taskDefaultDate,
            RealLocation = "MyEquip1",
            RealOperator = "Mad Max",
            NextInspection = new DateTime(2025, 5, 3)
        };
    }
}

public class NewTaskStateExample : IExamplesProvider<TaskResponse>
{
    public TaskResponse GetExamples()
    {
        var taskDefaultDate = new DateTime(1111, 11, 11, 11, 11, 11);

        // A new task has no real times, so both are taskDefaultDate, and every operator, location
        // and result field is empty or Unknown.
        return new TaskResponse
        {
            LastModified = DateTime.Now,
            TaskId = "AWNTXEM070",
            TaskDescription = "Emission test on diesel vehicle",
            Position = 10,
            State = OrderState.New,
            RealStartTime = taskDefaultDate,
            RealEndTime = taskDefaultDate,
            PlannedEndTime = taskDefaultDate,
            PlannedStartTime = taskDefaultDate,
            RealLocation = "",
            ResultCode = ResultCode.Unknown,
            ResultText = "",
            RealOperator = "",
            RealOperatorCode = "",
            NextInspection = new DateTime(2025, 5, 3)
        };
    }
}

/// <summary>
/// Interrupted with ResultCode Unknown: the run has both a real start and a real end, but no
/// result.
/// </summary>
public class InterruptedTaskStateExample : IExamplesProvider<TaskResponse>
{
    public TaskResponse GetExamples()
    {
        var taskDefaultDate = new DateTime(1111, 11, 11, 11, 11, 11);

        // Start is 15 minutes before now and end is now. The two reads of DateTime.Now are
        // separate, so the gap is 15 minutes plus the time between them. ResultText is not set.
        return new TaskResponse
        {
            LastModified = DateTime.Now,
            TaskId = "AWNTXEM070",
            TaskDescription = "Emission test on diesel vehicle",
            Position = 10,
            State = OrderState.Interrupted,
            RealStartTime = DateTime.Now.AddMinutes(-15),
            RealEndTime = DateTime.Now,
            PlannedEndTime = taskDefaultDate,
            PlannedStartTime = taskDefaultDate,
            RealLocation = "MyEquip1",
            ResultCode = ResultCode.Unknown,
            RealOperator = "Mad Max",
            RealOperatorCode = "MM",
            NextInspection = new DateTime(2025, 5, 3)
        };
    }
}

public class FinishTaskStateExample : IExamplesProvider<TaskResponse>
{
    public TaskResponse GetExamples()
    {
        // Unlike the interrupted sample, it sets ResultText as well as ResultCode.
        var taskDefaultDate = new DateTime(1111, 11, 11, 11, 11, 11);

        // Same 15 minute run as the interrupted sample, here with state Finished and a passing
        // result.
        return new TaskResponse
        {
            LastModified = DateTime.Now,
            TaskId = "AWNTXEM070",
            TaskDescription = "Emission test on diesel vehicle",
            Position = 10,
            State = OrderState.Finished,
            RealStartTime = DateTime.Now.AddMinutes(-15),
            RealEndTime = DateTime.Now,
            PlannedEndTime = taskDefaultDate,
            PlannedStartTime = taskDefaultDate,
            RealLocation = "MyEquip1",
            ResultCode = ResultCode.Ok,
            ResultText = "All tests passed",
            RealOperator = "Mad Max",
            RealOperatorCode = "MM",
            NextInspection = new DateTime(2025, 5, 3)
        };
    }
}

/// <summary>
/// Apart from State and the missing Position, it matches FinishTaskStateExample field for field.
/// </summary>
public class NotSolvedTaskStateExample : IExamplesProvider<TaskResponse>
{
    [Obsolete("Obsolete")]
    public TaskResponse GetExamples()
    {
        var taskDefaultDate = new DateTime(1111, 11, 11, 11, 11, 11);

        // Sample with state Active and a passing result; it sets no Position, unlike the other
        // samples.
        return new TaskResponse
        {
            LastModified = DateTime.Now,
            TaskId = "AWNTXEM070",
            TaskDescription = "Emission test on diesel vehicle",
            State = OrderState.Active,
            RealStartTime = DateTime.Now.AddMinutes(-15),
            RealEndTime = DateTime.Now,
            PlannedEndTime = taskDefaultDate,
            PlannedStartTime = taskDefaultDate,
            RealLocation = "MyEquip1",
            ResultCode = ResultCode.Ok,
            ResultText = "All tests passed",
            RealOperator = "Mad Max",
            RealOperatorCode = "MM",
            NextInspection = new DateTime(2025, 5, 3)
        };
    }
}
