/*
 * Connects a WPF view to a calibration process. The log, items, selection, commands and tool flag
 * are forwarded to the process, and the view model itself adds only the live pressure reading and
 * the skip-button visibility. The runtime constructor builds the process, hooks the controller's
 * pressure event and subscribes to the skip event on the aggregator. The parameterless constructor
 * builds a process with null dependencies and one log entry for the designer.
 */
using System;
using System.Collections.ObjectModel;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Events;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Models;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Norlanex.Modules.PositionSensorCalibration.Process;
using Norlanex.Models.Core;
using BelradorFP.Events.StepStatus;
using BelradorFP.Instrument;
using BelradorFP.Modules.Pressure.Models;
using BelradorFP.Modules.RX63N;

namespace Norlanex.Modules.PositionSensorCalibration.ViewModels
{
    public sealed class PositionSensorCalibrationViewModel : BelradorViewModelBase
    {
        private readonly FlowProfessorBase _FlowProfessor;
        private bool _IsSkipVisible;
        private double _FPPressure;
        private readonly string _LogPath = Norlanex.Infrastructure.Directories.Paths.Current.Logs + "PositionSensorCalibrationLog.txt";
        private readonly PositionSensorCalibrationProcess _Process;
        private readonly ObservableCollection<PositionSensorCalibrationItem> _PositionSensorCalibrationItems = new ObservableCollection<PositionSensorCalibrationItem>();

        public PositionSensorCalibrationViewModel()
        {
            // No pressure or skip subscription is made here, so FPPressure stays 0 and
            // IsSkipVisible stays false.
            _Process = new PositionSensorCalibrationProcess(null,null,null);
            _Process.AddEntryToCalibrationLog("Design Time");
        }

        internal PositionSensorCalibrationViewModel(CoreChannel core, PressureSensors pressureSensors, FlowProfessorBase flowProfessor, BelradorCommand saveUnicardCalibrationCommand)
            :base (core.EventAggregator)
        {
            _Process=new PositionSensorCalibrationProcess(core, pressureSensors, saveUnicardCalibrationCommand);
            // The flow professor must be an RX63NController, because the pressure subscription
            // casts to that type and any other type throws InvalidCastException.
            _FlowProfessor = flowProfessor;
            ((RX63NController)_FlowProfessor).PressureUpdated += _FlowProfessor_PressureUpdated;
            SubscribeToIsSkipVisible();
        }

        private void _FlowProfessor_PressureUpdated(IFPPressureData pressureData)
        {
            // Rounds the absolute pressure to two decimals for display, so 14.6959 psia shows as
            // 14.7.
            FPPressure = Math.Round(pressureData.Psia, 2);
        }

        public ReadOnlyObservableCollection<string> CalibrationLog { get { return _Process.CalibrationLog; } }
        public double FPPressure { get { return _FPPressure; } private set { SetProperty(ref _FPPressure, value); } }

        public bool UsingCalibrationTool
        {
            get { return _Process.UsingCalibrationTool; }
            set { _Process.UsingCalibrationTool = value; }
        }
        public bool IsSkipVisible { get { return _IsSkipVisible; } private set { SetProperty(ref _IsSkipVisible, value); } }
        public ReadOnlyObservableCollection<PositionSensorCalibrationItem> PositionSensorCalibrationItems { get { return _Process.PositionSensorCalibrationItems; } }
        public Belrador.Common.Modules.Process.Commands.IProcessCommands ProcessCommands { get { return _Process; } }
        /// <summary>
        /// Returns the process's own mutable collection, which the view refills from the grid
        /// selection.
        /// </summary>
        public ObservableCollection<PositionSensorCalibrationItem> SelectedItems { get { return _Process.SelectedItems; } }
        void OnIsSkipVisibleChangedCallBack(IsSkipVisibleChangedEventArgs e)
        {
            // Events with any other filter are ignored.
            if (e.Filter != 1)
                return;

            IsSkipVisible = e.Value;
        }

        private void SubscribeToIsSkipVisible()
        {
            // With a null aggregator no skip events arrive and IsSkipVisible keeps its current
            // value.
            if (EventAggregator != null)
                EventAggregator.GetEvent<IsSkipVisibleChangedEvent>().Subscribe(OnIsSkipVisibleChangedCallBack);
        }
    }
}
