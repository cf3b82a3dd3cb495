using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Response;
using System.Runtime.CompilerServices;

namespace BRIMERIO.Application.Mappings;

/// <summary>
/// Класс-расширения для записей <see cref="UnassignedResultsModel"/>
/// </summary>
public static class UnassignedResultMapping
{
	/// <summary>
	/// Создает модель <see cref="UnassignedResultsResponse"/> из модели <see cref="UnassignedResultsModel"/>
	/// </summary>
	/// <param name="d">UnassignedResultsModel</param>
	/// <returns>UnassignedResultsResponse</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static UnassignedResultsResponse ToResponse(this UnassignedResultsModel d) =>
		new()
		{
			LicensePlate = d.LicensePlate,
			Vin = d.Vin,
			KbaNumber = d.KbaNumber,
			OrderNumber = d.OrderNumber,
			Results = d.Results.Select(r => r.ToResponse())
		};
}
