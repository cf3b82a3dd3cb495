namespace BRIMERIO.Application.TrackingModel
{
    [global::MvvmGen.ViewModelAttribute(typeof(global::BRIMERIO.Core.Domain.VehicleModel), ModelPropertyName = "_vm")]
    public partial class TrackingVehicleModel : global::MvvmGen.ViewModels.ViewModelBase
    {
        public global::BRIMERIO.Core.Domain.VehicleModel GetModel()
        {
            return _vm;
        }
        
        public void SetModel(global::BRIMERIO.Core.Domain.VehicleModel vm)
        {
            _vm = vm;
        }
        
        public TrackingVehicleModel()
        {
            OnInitialize();
        }
        
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("_vm")]
        partial void OnInitialize();
        
        partial void OnInitialize()
        {
            _vm = new global::BRIMERIO.Core.Domain.VehicleModel();
        }
        
        public string Id
        { 
            get => _vm.Id;
            set {
                if (_vm.Id != value)
                {
                    _vm.Id = value;
                    OnPropertyChanged("Id"); 
                }
            }
        }
        
        public global::System.DateTime LastModified
        { 
            get => _vm.LastModified;
            set {
                if (_vm.LastModified != value)
                {
                    _vm.LastModified = value;
                    OnPropertyChanged("LastModified"); 
                }
            }
        }
        
        public string OwnerId
        { 
            get => _vm.OwnerId;
            set {
                if (_vm.OwnerId != value)
                {
                    _vm.OwnerId = value;
                    OnPropertyChanged("OwnerId"); 
                }
            }
        }
        
        public string LicensePlate
        { 
            get => _vm.LicensePlate;
            set {
                if (_vm.LicensePlate != value)
                {
                    _vm.LicensePlate = value;
                    OnPropertyChanged("LicensePlate"); 
                }
            }
        }
        
        public string Vin
        { 
            get => _vm.Vin;
            set {
                if (_vm.Vin != value)
                {
                    _vm.Vin = value;
                    OnPropertyChanged("Vin"); 
                }
            }
        }
        
        public string KbaNumber
        { 
            get => _vm.KbaNumber;
            set {
                if (_vm.KbaNumber != value)
                {
                    _vm.KbaNumber = value;
                    OnPropertyChanged("KbaNumber"); 
                }
            }
        }
        
        public string Manufacturer
        { 
            get => _vm.Manufacturer;
            set {
                if (_vm.Manufacturer != value)
                {
                    _vm.Manufacturer = value;
                    OnPropertyChanged("Manufacturer"); 
                }
            }
        }
        
        public string Model
        { 
            get => _vm.Model;
            set {
                if (_vm.Model != value)
                {
                    _vm.Model = value;
                    OnPropertyChanged("Model"); 
                }
            }
        }
        
        public string Mileage
        { 
            get => _vm.Mileage;
            set {
                if (_vm.Mileage != value)
                {
                    _vm.Mileage = value;
                    OnPropertyChanged("Mileage"); 
                }
            }
        }
        
        public global::System.DateTime LastVisitDate
        { 
            get => _vm.LastVisitDate;
            set {
                if (_vm.LastVisitDate != value)
                {
                    _vm.LastVisitDate = value;
                    OnPropertyChanged("LastVisitDate"); 
                }
            }
        }
        
        public int Volume
        { 
            get => _vm.Volume;
            set {
                if (_vm.Volume != value)
                {
                    _vm.Volume = value;
                    OnPropertyChanged("Volume"); 
                }
            }
        }
        
        public int Power
        { 
            get => _vm.Power;
            set {
                if (_vm.Power != value)
                {
                    _vm.Power = value;
                    OnPropertyChanged("Power"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.Fuel Fuel
        { 
            get => _vm.Fuel;
            set {
                if (_vm.Fuel != value)
                {
                    _vm.Fuel = value;
                    OnPropertyChanged("Fuel"); 
                }
            }
        }
        
        public bool HasCatalyst
        { 
            get => _vm.HasCatalyst;
            set {
                if (_vm.HasCatalyst != value)
                {
                    _vm.HasCatalyst = value;
                    OnPropertyChanged("HasCatalyst"); 
                }
            }
        }
        
        public bool HasTurboCharger
        { 
            get => _vm.HasTurboCharger;
            set {
                if (_vm.HasTurboCharger != value)
                {
                    _vm.HasTurboCharger = value;
                    OnPropertyChanged("HasTurboCharger"); 
                }
            }
        }
        
        public int MaxRpm
        { 
            get => _vm.MaxRpm;
            set {
                if (_vm.MaxRpm != value)
                {
                    _vm.MaxRpm = value;
                    OnPropertyChanged("MaxRpm"); 
                }
            }
        }
        
        public string MotorCode
        { 
            get => _vm.MotorCode;
            set {
                if (_vm.MotorCode != value)
                {
                    _vm.MotorCode = value;
                    OnPropertyChanged("MotorCode"); 
                }
            }
        }
        
        public string IgnitionSystem
        { 
            get => _vm.IgnitionSystem;
            set {
                if (_vm.IgnitionSystem != value)
                {
                    _vm.IgnitionSystem = value;
                    OnPropertyChanged("IgnitionSystem"); 
                }
            }
        }
        
        public string GearCode
        { 
            get => _vm.GearCode;
            set {
                if (_vm.GearCode != value)
                {
                    _vm.GearCode = value;
                    OnPropertyChanged("GearCode"); 
                }
            }
        }
        
        public global::System.DateTime DateOfFirstRegistration
        { 
            get => _vm.DateOfFirstRegistration;
            set {
                if (_vm.DateOfFirstRegistration != value)
                {
                    _vm.DateOfFirstRegistration = value;
                    OnPropertyChanged("DateOfFirstRegistration"); 
                }
            }
        }
        
        public global::System.DateTime DateOfLastRegistration
        { 
            get => _vm.DateOfLastRegistration;
            set {
                if (_vm.DateOfLastRegistration != value)
                {
                    _vm.DateOfLastRegistration = value;
                    OnPropertyChanged("DateOfLastRegistration"); 
                }
            }
        }
        
        public int FirstYearOfProduction
        { 
            get => _vm.FirstYearOfProduction;
            set {
                if (_vm.FirstYearOfProduction != value)
                {
                    _vm.FirstYearOfProduction = value;
                    OnPropertyChanged("FirstYearOfProduction"); 
                }
            }
        }
        
        public int LastYearOfProduction
        { 
            get => _vm.LastYearOfProduction;
            set {
                if (_vm.LastYearOfProduction != value)
                {
                    _vm.LastYearOfProduction = value;
                    OnPropertyChanged("LastYearOfProduction"); 
                }
            }
        }
        
        public int Weight
        { 
            get => _vm.Weight;
            set {
                if (_vm.Weight != value)
                {
                    _vm.Weight = value;
                    OnPropertyChanged("Weight"); 
                }
            }
        }
        
        public string BrakingSystem
        { 
            get => _vm.BrakingSystem;
            set {
                if (_vm.BrakingSystem != value)
                {
                    _vm.BrakingSystem = value;
                    OnPropertyChanged("BrakingSystem"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.BrakeType ServiceBrake
        { 
            get => _vm.ServiceBrake;
            set {
                if (_vm.ServiceBrake != value)
                {
                    _vm.ServiceBrake = value;
                    OnPropertyChanged("ServiceBrake"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.BrakeType SecondaryBrake
        { 
            get => _vm.SecondaryBrake;
            set {
                if (_vm.SecondaryBrake != value)
                {
                    _vm.SecondaryBrake = value;
                    OnPropertyChanged("SecondaryBrake"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.BrakeType ParkingBrake
        { 
            get => _vm.ParkingBrake;
            set {
                if (_vm.ParkingBrake != value)
                {
                    _vm.ParkingBrake = value;
                    OnPropertyChanged("ParkingBrake"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.BrakeControl ParkingBrakeControl
        { 
            get => _vm.ParkingBrakeControl;
            set {
                if (_vm.ParkingBrakeControl != value)
                {
                    _vm.ParkingBrakeControl = value;
                    OnPropertyChanged("ParkingBrakeControl"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.Axle ParkingBrakeAxle
        { 
            get => _vm.ParkingBrakeAxle;
            set {
                if (_vm.ParkingBrakeAxle != value)
                {
                    _vm.ParkingBrakeAxle = value;
                    OnPropertyChanged("ParkingBrakeAxle"); 
                }
            }
        }
        
        public bool HasFourWheelDrive
        { 
            get => _vm.HasFourWheelDrive;
            set {
                if (_vm.HasFourWheelDrive != value)
                {
                    _vm.HasFourWheelDrive = value;
                    OnPropertyChanged("HasFourWheelDrive"); 
                }
            }
        }
        
        public int NoiseTestRpm
        { 
            get => _vm.NoiseTestRpm;
            set {
                if (_vm.NoiseTestRpm != value)
                {
                    _vm.NoiseTestRpm = value;
                    OnPropertyChanged("NoiseTestRpm"); 
                }
            }
        }
        
        public int NoiseLevel
        { 
            get => _vm.NoiseLevel;
            set {
                if (_vm.NoiseLevel != value)
                {
                    _vm.NoiseLevel = value;
                    OnPropertyChanged("NoiseLevel"); 
                }
            }
        }
        
        public string Tyres
        { 
            get => _vm.Tyres;
            set {
                if (_vm.Tyres != value)
                {
                    _vm.Tyres = value;
                    OnPropertyChanged("Tyres"); 
                }
            }
        }
        
        public string Symptoms
        { 
            get => _vm.Symptoms;
            set {
                if (_vm.Symptoms != value)
                {
                    _vm.Symptoms = value;
                    OnPropertyChanged("Symptoms"); 
                }
            }
        }
        
        public string Category
        { 
            get => _vm.Category;
            set {
                if (_vm.Category != value)
                {
                    _vm.Category = value;
                    OnPropertyChanged("Category"); 
                }
            }
        }
        
        public string EmissionKey
        { 
            get => _vm.EmissionKey;
            set {
                if (_vm.EmissionKey != value)
                {
                    _vm.EmissionKey = value;
                    OnPropertyChanged("EmissionKey"); 
                }
            }
        }
        
        public string TypeKey
        { 
            get => _vm.TypeKey;
            set {
                if (_vm.TypeKey != value)
                {
                    _vm.TypeKey = value;
                    OnPropertyChanged("TypeKey"); 
                }
            }
        }
        
        public string TecDocKey
        { 
            get => _vm.TecDocKey;
            set {
                if (_vm.TecDocKey != value)
                {
                    _vm.TecDocKey = value;
                    OnPropertyChanged("TecDocKey"); 
                }
            }
        }
        
        public string CountryId
        { 
            get => _vm.CountryId;
            set {
                if (_vm.CountryId != value)
                {
                    _vm.CountryId = value;
                    OnPropertyChanged("CountryId"); 
                }
            }
        }
        
        public string VerbalDescription
        { 
            get => _vm.VerbalDescription;
            set {
                if (_vm.VerbalDescription != value)
                {
                    _vm.VerbalDescription = value;
                    OnPropertyChanged("VerbalDescription"); 
                }
            }
        }
        
        public bool HasDieselEdc
        { 
            get => _vm.HasDieselEdc;
            set {
                if (_vm.HasDieselEdc != value)
                {
                    _vm.HasDieselEdc = value;
                    OnPropertyChanged("HasDieselEdc"); 
                }
            }
        }
        
        public int MaxPermissibleWeight
        { 
            get => _vm.MaxPermissibleWeight;
            set {
                if (_vm.MaxPermissibleWeight != value)
                {
                    _vm.MaxPermissibleWeight = value;
                    OnPropertyChanged("MaxPermissibleWeight"); 
                }
            }
        }
        
        public int TechnicalPermissibleWeight
        { 
            get => _vm.TechnicalPermissibleWeight;
            set {
                if (_vm.TechnicalPermissibleWeight != value)
                {
                    _vm.TechnicalPermissibleWeight = value;
                    OnPropertyChanged("TechnicalPermissibleWeight"); 
                }
            }
        }
        
        public int TrailingLoad
        { 
            get => _vm.TrailingLoad;
            set {
                if (_vm.TrailingLoad != value)
                {
                    _vm.TrailingLoad = value;
                    OnPropertyChanged("TrailingLoad"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.WeightUnit WeightUnit
        { 
            get => _vm.WeightUnit;
            set {
                if (_vm.WeightUnit != value)
                {
                    _vm.WeightUnit = value;
                    OnPropertyChanged("WeightUnit"); 
                }
            }
        }
        
        public int NumberOfExhaustTracts
        { 
            get => _vm.NumberOfExhaustTracts;
            set {
                if (_vm.NumberOfExhaustTracts != value)
                {
                    _vm.NumberOfExhaustTracts = value;
                    OnPropertyChanged("NumberOfExhaustTracts"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.VehicleUse VehicleUse
        { 
            get => _vm.VehicleUse;
            set {
                if (_vm.VehicleUse != value)
                {
                    _vm.VehicleUse = value;
                    OnPropertyChanged("VehicleUse"); 
                }
            }
        }
        
        public string MotorIdentificationNumber
        { 
            get => _vm.MotorIdentificationNumber;
            set {
                if (_vm.MotorIdentificationNumber != value)
                {
                    _vm.MotorIdentificationNumber = value;
                    OnPropertyChanged("MotorIdentificationNumber"); 
                }
            }
        }
        
        public int YearOfConstruction
        { 
            get => _vm.YearOfConstruction;
            set {
                if (_vm.YearOfConstruction != value)
                {
                    _vm.YearOfConstruction = value;
                    OnPropertyChanged("YearOfConstruction"); 
                }
            }
        }
        
        public int NumberOfAxles
        { 
            get => _vm.NumberOfAxles;
            set {
                if (_vm.NumberOfAxles != value)
                {
                    _vm.NumberOfAxles = value;
                    OnPropertyChanged("NumberOfAxles"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.Transmission Transmission
        { 
            get => _vm.Transmission;
            set {
                if (_vm.Transmission != value)
                {
                    _vm.Transmission = value;
                    OnPropertyChanged("Transmission"); 
                }
            }
        }
        
        public string GovernmentId
        { 
            get => _vm.GovernmentId;
            set {
                if (_vm.GovernmentId != value)
                {
                    _vm.GovernmentId = value;
                    OnPropertyChanged("GovernmentId"); 
                }
            }
        }
        
        public string OemKey1
        { 
            get => _vm.OemKey1;
            set {
                if (_vm.OemKey1 != value)
                {
                    _vm.OemKey1 = value;
                    OnPropertyChanged("OemKey1"); 
                }
            }
        }
        
        public string OemProvider1
        { 
            get => _vm.OemProvider1;
            set {
                if (_vm.OemProvider1 != value)
                {
                    _vm.OemProvider1 = value;
                    OnPropertyChanged("OemProvider1"); 
                }
            }
        }
        
        public string OemKey2
        { 
            get => _vm.OemKey2;
            set {
                if (_vm.OemKey2 != value)
                {
                    _vm.OemKey2 = value;
                    OnPropertyChanged("OemKey2"); 
                }
            }
        }
        
        public string OemProvider2
        { 
            get => _vm.OemProvider2;
            set {
                if (_vm.OemProvider2 != value)
                {
                    _vm.OemProvider2 = value;
                    OnPropertyChanged("OemProvider2"); 
                }
            }
        }
        
        public string OemKey3
        { 
            get => _vm.OemKey3;
            set {
                if (_vm.OemKey3 != value)
                {
                    _vm.OemKey3 = value;
                    OnPropertyChanged("OemKey3"); 
                }
            }
        }
        
        public string OemProvider3
        { 
            get => _vm.OemProvider3;
            set {
                if (_vm.OemProvider3 != value)
                {
                    _vm.OemProvider3 = value;
                    OnPropertyChanged("OemProvider3"); 
                }
            }
        }
        
        public string Location
        { 
            get => _vm.Location;
            set {
                if (_vm.Location != value)
                {
                    _vm.Location = value;
                    OnPropertyChanged("Location"); 
                }
            }
        }
        
        public string Color
        { 
            get => _vm.Color;
            set {
                if (_vm.Color != value)
                {
                    _vm.Color = value;
                    OnPropertyChanged("Color"); 
                }
            }
        }
        
        public string FleetNumber
        { 
            get => _vm.FleetNumber;
            set {
                if (_vm.FleetNumber != value)
                {
                    _vm.FleetNumber = value;
                    OnPropertyChanged("FleetNumber"); 
                }
            }
        }
        
        public global::System.DateTime DateOfDeRegistration
        { 
            get => _vm.DateOfDeRegistration;
            set {
                if (_vm.DateOfDeRegistration != value)
                {
                    _vm.DateOfDeRegistration = value;
                    OnPropertyChanged("DateOfDeRegistration"); 
                }
            }
        }
        
        public bool IsRegistered
        { 
            get => _vm.IsRegistered;
            set {
                if (_vm.IsRegistered != value)
                {
                    _vm.IsRegistered = value;
                    OnPropertyChanged("IsRegistered"); 
                }
            }
        }
        
        public bool HasEmissionKey
        { 
            get => _vm.HasEmissionKey;
            set {
                if (_vm.HasEmissionKey != value)
                {
                    _vm.HasEmissionKey = value;
                    OnPropertyChanged("HasEmissionKey"); 
                }
            }
        }
        
        public int NominalEngineSpeed
        { 
            get => _vm.NominalEngineSpeed;
            set {
                if (_vm.NominalEngineSpeed != value)
                {
                    _vm.NominalEngineSpeed = value;
                    OnPropertyChanged("NominalEngineSpeed"); 
                }
            }
        }
        
        public global::System.Collections.Generic.IList<global::BRIMERIO.Core.Domain.ResultModel> Results
        { 
            get => _vm.Results;
            set {
                if (_vm.Results != value)
                {
                    _vm.Results = value;
                    OnPropertyChanged("Results"); 
                }
            }
        }
        
        protected global::BRIMERIO.Core.Domain.VehicleModel _vm { get; set; } = null!;
    }
}
