namespace BRIMERIO.Application.TrackingModel
{
    [global::MvvmGen.ViewModelAttribute(typeof(global::BRIMERIO.Core.Domain.TaskModel), ModelPropertyName = "_tm")]
    public partial class TrackingTaskModel : global::MvvmGen.ViewModels.ViewModelBase
    {
        public global::BRIMERIO.Core.Domain.TaskModel GetModel()
        {
            return _tm;
        }
        
        public void SetModel(global::BRIMERIO.Core.Domain.TaskModel tm)
        {
            _tm = tm;
        }
        
        public TrackingTaskModel()
        {
            OnInitialize();
        }
        
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("_tm")]
        partial void OnInitialize();
        
        partial void OnInitialize()
        {
            _tm = new global::BRIMERIO.Core.Domain.TaskModel();
        }
        
        public string TaskId
        { 
            get => _tm.TaskId;
            set {
                if (_tm.TaskId != value)
                {
                    _tm.TaskId = value;
                    OnPropertyChanged("TaskId"); 
                }
            }
        }
        
        public string OriginalTaskId
        { 
            get => _tm.OriginalTaskId;
            set {
                if (_tm.OriginalTaskId != value)
                {
                    _tm.OriginalTaskId = value;
                    OnPropertyChanged("OriginalTaskId"); 
                }
            }
        }
        
        public global::System.DateTime LastModified
        { 
            get => _tm.LastModified;
            set {
                if (_tm.LastModified != value)
                {
                    _tm.LastModified = value;
                    OnPropertyChanged("LastModified"); 
                }
            }
        }
        
        public int Position
        { 
            get => _tm.Position;
            set {
                if (_tm.Position != value)
                {
                    _tm.Position = value;
                    OnPropertyChanged("Position"); 
                }
            }
        }
        
        public string PlannedLocation
        { 
            get => _tm.PlannedLocation;
            set {
                if (_tm.PlannedLocation != value)
                {
                    _tm.PlannedLocation = value;
                    OnPropertyChanged("PlannedLocation"); 
                }
            }
        }
        
        public string RealLocation
        { 
            get => _tm.RealLocation;
            set {
                if (_tm.RealLocation != value)
                {
                    _tm.RealLocation = value;
                    OnPropertyChanged("RealLocation"); 
                }
            }
        }
        
        public global::System.DateTime PlannedStartTime
        { 
            get => _tm.PlannedStartTime;
            set {
                if (_tm.PlannedStartTime != value)
                {
                    _tm.PlannedStartTime = value;
                    OnPropertyChanged("PlannedStartTime"); 
                }
            }
        }
        
        public global::System.DateTime RealStartTime
        { 
            get => _tm.RealStartTime;
            set {
                if (_tm.RealStartTime != value)
                {
                    _tm.RealStartTime = value;
                    OnPropertyChanged("RealStartTime"); 
                }
            }
        }
        
        public global::System.DateTime PlannedEndTime
        { 
            get => _tm.PlannedEndTime;
            set {
                if (_tm.PlannedEndTime != value)
                {
                    _tm.PlannedEndTime = value;
                    OnPropertyChanged("PlannedEndTime"); 
                }
            }
        }
        
        public global::System.DateTime RealEndTime
        { 
            get => _tm.RealEndTime;
            set {
                if (_tm.RealEndTime != value)
                {
                    _tm.RealEndTime = value;
                    OnPropertyChanged("RealEndTime"); 
                }
            }
        }
        
        public string PlannedOperator
        { 
            get => _tm.PlannedOperator;
            set {
                if (_tm.PlannedOperator != value)
                {
                    _tm.PlannedOperator = value;
                    OnPropertyChanged("PlannedOperator"); 
                }
            }
        }
        
        public string RealOperator
        { 
            get => _tm.RealOperator;
            set {
                if (_tm.RealOperator != value)
                {
                    _tm.RealOperator = value;
                    OnPropertyChanged("RealOperator"); 
                }
            }
        }
        
        public string TaskDescription
        { 
            get => _tm.TaskDescription;
            set {
                if (_tm.TaskDescription != value)
                {
                    _tm.TaskDescription = value;
                    OnPropertyChanged("TaskDescription"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.OrderState State
        { 
            get => _tm.State;
            set {
                if (_tm.State != value)
                {
                    _tm.State = value;
                    OnPropertyChanged("State"); 
                }
            }
        }
        
        public string PlannedOperatorCode
        { 
            get => _tm.PlannedOperatorCode;
            set {
                if (_tm.PlannedOperatorCode != value)
                {
                    _tm.PlannedOperatorCode = value;
                    OnPropertyChanged("PlannedOperatorCode"); 
                }
            }
        }
        
        public string RealOperatorCode
        { 
            get => _tm.RealOperatorCode;
            set {
                if (_tm.RealOperatorCode != value)
                {
                    _tm.RealOperatorCode = value;
                    OnPropertyChanged("RealOperatorCode"); 
                }
            }
        }
        
        public string PlannedWorkGroup
        { 
            get => _tm.PlannedWorkGroup;
            set {
                if (_tm.PlannedWorkGroup != value)
                {
                    _tm.PlannedWorkGroup = value;
                    OnPropertyChanged("PlannedWorkGroup"); 
                }
            }
        }
        
        public string RealWorkGroup
        { 
            get => _tm.RealWorkGroup;
            set {
                if (_tm.RealWorkGroup != value)
                {
                    _tm.RealWorkGroup = value;
                    OnPropertyChanged("RealWorkGroup"); 
                }
            }
        }
        
        public string Comment
        { 
            get => _tm.Comment;
            set {
                if (_tm.Comment != value)
                {
                    _tm.Comment = value;
                    OnPropertyChanged("Comment"); 
                }
            }
        }
        
        public string SecurityToken
        { 
            get => _tm.SecurityToken;
            set {
                if (_tm.SecurityToken != value)
                {
                    _tm.SecurityToken = value;
                    OnPropertyChanged("SecurityToken"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.ResultCode ResultCode
        { 
            get => _tm.ResultCode;
            set {
                if (_tm.ResultCode != value)
                {
                    _tm.ResultCode = value;
                    OnPropertyChanged("ResultCode"); 
                }
            }
        }
        
        public string ResultText
        { 
            get => _tm.ResultText;
            set {
                if (_tm.ResultText != value)
                {
                    _tm.ResultText = value;
                    OnPropertyChanged("ResultText"); 
                }
            }
        }
        
        public bool PermissionGranted
        { 
            get => _tm.PermissionGranted;
            set {
                if (_tm.PermissionGranted != value)
                {
                    _tm.PermissionGranted = value;
                    OnPropertyChanged("PermissionGranted"); 
                }
            }
        }
        
        public global::System.DateTime NextInspection
        { 
            get => _tm.NextInspection;
            set {
                if (_tm.NextInspection != value)
                {
                    _tm.NextInspection = value;
                    OnPropertyChanged("NextInspection"); 
                }
            }
        }
        
        public double NominalAmount
        { 
            get => _tm.NominalAmount;
            set {
                if (_tm.NominalAmount != value)
                {
                    _tm.NominalAmount = value;
                    OnPropertyChanged("NominalAmount"); 
                }
            }
        }
        
        public double ActualAmount
        { 
            get => _tm.ActualAmount;
            set {
                if (_tm.ActualAmount != value)
                {
                    _tm.ActualAmount = value;
                    OnPropertyChanged("ActualAmount"); 
                }
            }
        }
        
        public string ItemNumber
        { 
            get => _tm.ItemNumber;
            set {
                if (_tm.ItemNumber != value)
                {
                    _tm.ItemNumber = value;
                    OnPropertyChanged("ItemNumber"); 
                }
            }
        }
        
        public global::BRIMERIO.Core.Enums.ItemUnit ItemUnit
        { 
            get => _tm.ItemUnit;
            set {
                if (_tm.ItemUnit != value)
                {
                    _tm.ItemUnit = value;
                    OnPropertyChanged("ItemUnit"); 
                }
            }
        }
        
        public string GeneralUserId
        { 
            get => _tm.GeneralUserId;
            set {
                if (_tm.GeneralUserId != value)
                {
                    _tm.GeneralUserId = value;
                    OnPropertyChanged("GeneralUserId"); 
                }
            }
        }
        
        public string ExpertiseNumber
        { 
            get => _tm.ExpertiseNumber;
            set {
                if (_tm.ExpertiseNumber != value)
                {
                    _tm.ExpertiseNumber = value;
                    OnPropertyChanged("ExpertiseNumber"); 
                }
            }
        }
        
        public string ExpertsName
        { 
            get => _tm.ExpertsName;
            set {
                if (_tm.ExpertsName != value)
                {
                    _tm.ExpertsName = value;
                    OnPropertyChanged("ExpertsName"); 
                }
            }
        }
        
        public global::System.Collections.Generic.IList<global::BRIMERIO.Core.Domain.ResultModel>? Results
        { 
            get => _tm.Results;
            set {
                if (!object.ReferenceEquals(_tm.Results, value))
                {
                    _tm.Results = value;
                    OnPropertyChanged("Results"); 
                }
            }
        }
        
        protected global::BRIMERIO.Core.Domain.TaskModel _tm { get; set; } = null!;
    }
}
