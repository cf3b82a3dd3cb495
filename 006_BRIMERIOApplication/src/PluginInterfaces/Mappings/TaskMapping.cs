/*
 * Moves task data between the incoming request shapes, the domain TaskModel, the outgoing response
 * and the cloud request and response shapes. Inbound mappings turn each null string into an empty
 * string so the model holds no null text, and they convert enums by numeric cast; a null nullable
 * enum becomes the enum's default. CreateFromCreateRequest fills only planned values, while
 * CreateModelFromTaskRequest and Update take every value from a full TaskRequest and stamp
 * LastModified with local DateTime.Now. Outbound ToResponse and ToCloudRequest copy values
 * unchanged and map Results through Select, so each result is converted only when the output is
 * enumerated.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace BRIMERIO.Application.PluginInterfaces.Mappings;

/// <summary>
/// Класс-расширения для записей <see cref="TaskModel"/>, <see cref="TaskRequest"/>, <see cref="CreateTaskRequest"/>, <see cref="TaskResponse"/>, <see cref="CloudTaskRequest"/>
/// </summary>
public static class TaskMapping
{
	/// <summary>
	/// Создает экземпляр <see cref="TaskModel"/> из <see cref="CreateTaskRequest"/>
	/// </summary>
	/// <param name="d">CreateTaskRequest</param>
	/// <returns>TaskModel</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static TaskModel CreateFromCreateRequest(this CreateTaskRequest d) => new()
	{
		TaskId                = d.TaskId,
		Position              = d.Position,
		PlannedLocation       = d.PlannedLocation ?? string.Empty,
		RealLocation          = string.Empty,
		PlannedStartTime      = d.PlannedStartTime,
		RealStartTime         = new DateTime(1111, 11, 11, 11, 11, 11),
		PlannedEndTime        = d.PlannedEndTime,
		RealEndTime           = new DateTime(1111, 11, 11, 11, 11, 11),
		PlannedOperator       = d.PlannedOperator ?? string.Empty,
		RealOperator          = string.Empty,
		TaskDescription       = d.TaskDescription ?? string.Empty,
		State                 = default,
		PlannedOperatorCode   = d.PlannedOperatorCode ?? string.Empty,
		RealOperatorCode      = string.Empty,
		PlannedWorkGroup      = d.PlannedWorkGroup ?? string.Empty,
		RealWorkGroup         = string.Empty,
		Comment               = d.Comment ?? string.Empty,
		SecurityToken         = d.SecurityToken ?? string.Empty,
		ResultCode            = default,
		ResultText            = string.Empty,
		PermissionGranted     = false,
		NextInspection        = d.NextInspection,
		NominalAmount         = d.NominalAmount,
		ActualAmount          = 0,
		ItemNumber            = d.ItemNumber ?? string.Empty,
		ItemUnit              = (ItemUnit?)d.ItemUnit ?? default,
		LastModified          = DateTime.Now,
		GeneralUserId         = d.GeneralUserId ?? string.Empty,
		ExpertiseNumber       = string.Empty,
		ExpertsName           = string.Empty,
	};


	/// <summary>
	/// Builds a complete model from a TaskRequest, taking the real-side values (locations, times,
	/// operators, result, actual amount, expert fields) from the request instead of the empty
	/// strings, zero and fixed placeholder times that CreateFromCreateRequest sets. LastModified is
	/// not read from the request but stamped with local DateTime.Now. ResultCode is cast with no
	/// null fallback, while State and ItemUnit fall back to their default when the request value is
	/// null. Results are not assigned here, unlike FromCloudResponse's documented reason, so the
	/// caller must attach any results itself.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	[SuppressMessage("Style", "IDE0072:Добавить отсутствующие случаи")]
	public static TaskModel CreateModelFromTaskRequest(this TaskRequest d) => new()
	{
		TaskId                = d.TaskId,
		Position              = d.Position,
		PlannedLocation       = d.PlannedLocation ?? string.Empty,
		RealLocation          = d.RealLocation ?? string.Empty,
		PlannedStartTime      = d.PlannedStartTime,
		RealStartTime         = d.RealStartTime,
		PlannedEndTime        = d.PlannedEndTime,
		RealEndTime           = d.RealEndTime,
		PlannedOperator       = d.PlannedOperator ?? string.Empty,
		RealOperator          = d.RealOperator ?? string.Empty,
		TaskDescription       = d.TaskDescription ?? string.Empty,
		State                 = (OrderState?)d.State ?? default,
		PlannedOperatorCode   = d.PlannedOperatorCode ?? string.Empty,
		RealOperatorCode      = d.RealOperatorCode ?? string.Empty,
		PlannedWorkGroup      = d.PlannedWorkGroup ?? string.Empty,
		RealWorkGroup         = d.RealWorkGroup ?? string.Empty,
		Comment               = d.Comment ?? string.Empty,
		SecurityToken         = d.SecurityToken ?? string.Empty,
		ResultCode            = (ResultCode)d.ResultCode,
		ResultText            = d.ResultText ?? string.Empty,
		PermissionGranted     = d.PermissionGranted,
		NextInspection        = d.NextInspection,
		NominalAmount         = d.NominalAmount,
		ActualAmount          = d.ActualAmount,
		ItemNumber            = d.ItemNumber ?? string.Empty,
		ItemUnit              = (ItemUnit?)d.ItemUnit ?? default,
		LastModified          = DateTime.Now,
		GeneralUserId         = d.GeneralUserId ?? string.Empty,
		ExpertiseNumber       = d.ExpertiseNumber ?? string.Empty,
		ExpertsName           = d.ExpertsName ?? string.Empty,
	};


	/// <summary>
	/// Вносит изменения в модель <see cref="TaskModel"/> по запросу из <see cref="TaskRequest"/>
	/// </summary>
	/// <param name="d">TaskModel</param>
	/// <param name="o">TaskRequest</param>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void Update(this TaskModel d, TaskRequest o)
	{
		// Stamped with local time rather than taken from the request, so this value is what
		// ToCloudRequest later sends as the task's modification time. The other assignments are
		// independent of each other, so their order does not matter.
		d.LastModified        = DateTime.Now;
		d.Position            = o.Position;
		// TaskId is overwritten too, so the caller must pass a request whose TaskId matches the
		// model it loaded, or the stored task silently takes on the request's id.
		d.TaskId              = o.TaskId;
		// Update is a full overwrite, not a patch: a null string in the request replaces stored
		// text with an empty string instead of keeping the old value. For example, a stored
		// PlannedLocation of "Bay 2" and a request PlannedLocation of null leave PlannedLocation
		// as "".
		d.PlannedLocation     = o.PlannedLocation ?? string.Empty;
		d.RealLocation        = o.RealLocation ?? string.Empty;
		d.PlannedStartTime    = o.PlannedStartTime;
		// Real times are copied as sent, replacing even the placeholder times set by
		// CreateFromCreateRequest, so a request must carry every time it wants the task to keep.
		d.RealStartTime       = o.RealStartTime;
		d.PlannedEndTime      = o.PlannedEndTime;
		d.RealEndTime         = o.RealEndTime;
		d.PlannedOperator     = o.PlannedOperator ?? string.Empty;
		d.RealOperator        = o.RealOperator ?? string.Empty;
		d.TaskDescription     = o.TaskDescription ?? string.Empty;
		// A null State resets the model to the default OrderState rather than leaving the current
		// state; a non-null value is cast by number, so the public and domain enums must keep
		// matching numeric values.
		d.State               = (OrderState?)o.State ?? default;
		d.PlannedOperatorCode = o.PlannedOperatorCode ?? string.Empty;
		d.RealOperatorCode    = o.RealOperatorCode ?? string.Empty;
		d.PlannedWorkGroup    = o.PlannedWorkGroup ?? string.Empty;
		d.RealWorkGroup       = o.RealWorkGroup ?? string.Empty;
		// Same overwrite rule as every string here: a stored Comment is lost if the request sends
		// null.
		d.Comment             = o.Comment ?? string.Empty;
		d.SecurityToken       = o.SecurityToken ?? string.Empty;
		// Cast by number with no range check; a number with no named ResultCode member is stored
		// as that bare number and passed on unchanged by ToResponse.
		d.ResultCode          = (ResultCode)o.ResultCode;
		d.ResultText          = o.ResultText ?? string.Empty;
		// Copied unconditionally, so the request's value always replaces whatever permission the
		// model held before.
		d.PermissionGranted   = o.PermissionGranted;
		d.NextInspection      = o.NextInspection;
		d.NominalAmount       = o.NominalAmount;
		// ActualAmount comes straight from the request, overwriting any amount recorded earlier;
		// NominalAmount above follows the same rule.
		d.ActualAmount        = o.ActualAmount;
		d.ItemNumber          = o.ItemNumber ?? string.Empty;
		// Same fallback as State: a null ItemUnit resets the model to the default unit rather than
		// keeping the current one.
		d.ItemUnit            = (ItemUnit?)o.ItemUnit ?? default;
		d.GeneralUserId       = o.GeneralUserId ?? string.Empty;
		d.ExpertiseNumber     = o.ExpertiseNumber ?? string.Empty;
		// Results are never touched by Update, so results already attached to the task survive the
		// update and still appear in ToResponse and ToCloudRequest.
		d.ExpertsName         = o.ExpertsName ?? string.Empty;
	}

	/// <summary>
	/// Создает модель <see cref="TaskResponse"/> из модели <see cref="TaskModel"/>
	/// </summary>
	/// <param name="d">TaskModel</param>
	/// <returns>TaskResponse</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	[SuppressMessage("Style", "IDE0072:Добавить отсутствующие случаи")]
	public static TaskResponse ToResponse(this TaskModel d) =>
		new()
		{
			LastModified          = d.LastModified,
			Position              = d.Position,
			TaskId                = d.TaskId,
			PlannedLocation       = d.PlannedLocation,
			RealLocation          = d.RealLocation,
			PlannedStartTime      = d.PlannedStartTime,
			RealStartTime         = d.RealStartTime,
			PlannedEndTime        = d.PlannedEndTime,
			RealEndTime           = d.RealEndTime,
			PlannedOperator       = d.PlannedOperator,
			RealOperator          = d.RealOperator,
			TaskDescription       = d.TaskDescription,
			State                 = (PublicModels.Enums.OrderState)d.State,
			PlannedOperatorCode   = d.PlannedOperatorCode,
			RealOperatorCode      = d.RealOperatorCode,
			PlannedWorkGroup      = d.PlannedWorkGroup,
			RealWorkGroup         = d.RealWorkGroup,
			Comment               = d.Comment,
			SecurityToken         = d.SecurityToken,
			ResultCode            = (PublicModels.Enums.ResultCode)d.ResultCode,
			PermissionGranted     = d.PermissionGranted,
			NextInspection        = d.NextInspection,
			NominalAmount         = d.NominalAmount,
			ActualAmount          = d.ActualAmount,
			ItemNumber            = d.ItemNumber,
			ItemUnit              = (PublicModels.Enums.ItemUnit)d.ItemUnit,
			GeneralUserId         = d.GeneralUserId,
			ExpertiseNumber       = d.ExpertiseNumber,
			ExpertsName           = d.ExpertsName,
			ResultText            = d.ResultText,
			Results               = d.Results.Select(x => x.ToResponse()),
		};


	/// <summary>
	/// Создает модель <see cref="CloudTaskRequest"/> из модели <see cref="TaskModel"/>
	/// </summary>
	/// <param name="d">TaskModel</param>
	/// <returns>CloudTaskRequest</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static CloudTaskRequest ToCloudRequest(this TaskModel d) =>
		new()
		{
			Position              = d.Position,
			Id                    = d.TaskId,
			LastModified          = d.LastModified,
			PlannedLocation       = d.PlannedLocation,
			RealLocation          = d.RealLocation,
			PlannedStartTime      = d.PlannedStartTime,
			RealStartTime         = d.RealStartTime,
			PlannedEndTime        = d.PlannedEndTime,
			RealEndTime           = d.RealEndTime,
			PlannedOperator       = d.PlannedOperator,
			RealOperator          = d.RealOperator,
			TaskDescription       = d.TaskDescription,
			State                 = (PublicModels.Enums.OrderState)d.State,
			PlannedOperatorCode   = d.PlannedOperatorCode,
			RealOperatorCode      = d.RealOperatorCode,
			PlannedWorkGroup      = d.PlannedWorkGroup,
			RealWorkGroup         = d.RealWorkGroup,
			Comment               = d.Comment,
			SecurityToken         = d.SecurityToken,
			ResultCode            = (PublicModels.Enums.ResultCode)d.ResultCode,
			PermissionGranted     = d.PermissionGranted,
			NextInspection        = d.NextInspection,
			NominalAmount         = d.NominalAmount,
			ActualAmount          = d.ActualAmount,
			ItemNumber            = d.ItemNumber,
			ItemUnit              = (PublicModels.Enums.ItemUnit)d.ItemUnit,
			GeneralUserId         = d.GeneralUserId,
			ExpertiseNumber       = d.ExpertiseNumber,
			ExpertsName           = d.ExpertsName,
			ResultText            = d.ResultText,
			Results               = d.Results.Select(x => x.ToCloudRequest()),
		};

	/// <summary>
	/// Builds a task from the cloud's copy. The cloud's Id is the task id; enums are taken by
	/// number. Results are not carried over: result files come from the cloud one by one.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static TaskModel FromCloudResponse(this CloudTaskResponse d) => new()
	{
		TaskId                = d.Id,
		Position              = d.Position,
		LastModified          = d.LastModified,
		PlannedLocation       = d.PlannedLocation ?? string.Empty,
		RealLocation          = d.RealLocation ?? string.Empty,
		PlannedStartTime      = d.PlannedStartTime,
		RealStartTime         = d.RealStartTime,
		PlannedEndTime        = d.PlannedEndTime,
		RealEndTime           = d.RealEndTime,
		PlannedOperator       = d.PlannedOperator ?? string.Empty,
		RealOperator          = d.RealOperator ?? string.Empty,
		TaskDescription       = d.TaskDescription ?? string.Empty,
		State                 = (OrderState)d.State,
		PlannedOperatorCode   = d.PlannedOperatorCode ?? string.Empty,
		RealOperatorCode      = d.RealOperatorCode ?? string.Empty,
		PlannedWorkGroup      = d.PlannedWorkGroup ?? string.Empty,
		RealWorkGroup         = d.RealWorkGroup ?? string.Empty,
		Comment               = d.Comment ?? string.Empty,
		SecurityToken         = d.SecurityToken ?? string.Empty,
		ResultCode            = (ResultCode)d.ResultCode,
		ResultText            = d.ResultText ?? string.Empty,
		PermissionGranted     = d.PermissionGranted,
		NextInspection        = d.NextInspection,
		NominalAmount         = d.NominalAmount,
		ActualAmount          = d.ActualAmount,
		ItemNumber            = d.ItemNumber ?? string.Empty,
		ItemUnit              = (ItemUnit)d.ItemUnit,
		GeneralUserId         = d.GeneralUserId ?? string.Empty,
		ExpertiseNumber       = d.ExpertiseNumber ?? string.Empty,
		ExpertsName           = d.ExpertsName ?? string.Empty,
	};
}
