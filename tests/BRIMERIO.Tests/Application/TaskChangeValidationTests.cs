using BRIMERIO.Application.Validation;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using ErrorOr;
using Xunit;

namespace BRIMERIO.Tests.Application;

public class TaskChangeValidationTests
{
    private static TaskModel Task(OrderState state) =>
        new() { State = state, RealLocation = "LOC1", TaskId = "AWNTXEM060" };

    [Theory]
    [InlineData(OrderState.Inactive, "LOC1", "AWNTXEM060", ErrorType.Forbidden)]
    [InlineData(OrderState.Active, "", "AWNTXEM060", ErrorType.Forbidden)]
    [InlineData(OrderState.Active, "LOC2", "AWNTXEM060", ErrorType.Conflict)]
    [InlineData(OrderState.Active, "LOC1", "AWNTXEM061", ErrorType.Forbidden)]
    [InlineData(OrderState.Active, "LOC1", "AWNTXEM060", null)]
    public void Checks_in_active_state(OrderState state, string location, string taskId, ErrorType? expected)
    {
        var result = TaskChangeValidation.PreChecksInActiveState(Task(state), location, taskId, "Finished");

        Assert.Equal(expected, result.IsError ? result.FirstError.Type : null);
    }

    [Theory]
    [InlineData(OrderState.Active, "LOC1", "AWNTXEM060", ErrorType.Forbidden)]
    [InlineData(OrderState.Paused, "", "AWNTXEM060", ErrorType.Forbidden)]
    [InlineData(OrderState.Inactive, "LOC1", "AWNTXEM061", ErrorType.Forbidden)]
    [InlineData(OrderState.Inactive, "LOC1", "AWNTXEM060", null)]
    public void Checks_before_start(OrderState state, string location, string taskId, ErrorType? expected)
    {
        var result = TaskChangeValidation.PreChecksNotInActiveState(Task(state), location, taskId, "Running");

        Assert.Equal(expected, result.IsError ? result.FirstError.Type : null);
    }

    [Theory]
    [InlineData("AWNTXEM000", "AWNTXOM011", false)] // other family
    [InlineData("AWNTXEM000", "AWNTXEM000", false)] // generic emission to generic
    [InlineData("AWNTXEM000", "AWNTXEM060", true)]
    [InlineData("AWNTXEM060", "AWNTXEM061", false)] // specific emission changes
    [InlineData("AWNTXOM000", "AWNTXOM000", false)] // generic oil to generic
    [InlineData("AWNTXOM000", "AWNTXOM020", false)] // generic oil to group
    [InlineData("AWNTXOM000", "AWNTXOM011", true)]
    [InlineData("AWNTXOM010", "AWNTXOM010", false)] // group to group
    [InlineData("AWNTXOM010", "AWNTXOM011", true)]
    [InlineData("AWNTXOM040", "AWNTXOM051", false)] // specific oil to another group
    [InlineData("AWNTXOM040", "AWNTXOM045", true)]
    [InlineData("AWNTXOM011", "AWNTXOM012", false)] // other oil codes must match
    [InlineData("AWNTXAB001", "AWNTXAB002", false)] // other families must match
    public void Task_id_changes(string existing, string requested, bool allowed)
    {
        var result = TaskChangeValidation.IsValidTaskIdChange(existing, requested);

        Assert.Equal(allowed, !result.IsError);
        if (result.IsError)
            Assert.Equal(ErrorType.Forbidden, result.FirstError.Type);
    }
}
