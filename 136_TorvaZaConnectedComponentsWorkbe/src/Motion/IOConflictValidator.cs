/*
 * Checks whether the port chosen for one motion axis signal clashes with the ports used by any
 * configured axis. The constructor records which parameter and PTO to check and looks up the
 * device's CIPMotion object once. Validate dispatches on the parameter name to IsIOConflict. That
 * method first asks whether the port is taken by a dedicated signal (limits, home switch, touch
 * probe, pulse or direction output), then whether it breaks the sharing rules for in-position,
 * home-marker and drive-ready inputs. Each helper walks cipMotion.ConfiguredAxis, skips unassigned
 * axes and builds a readable list of the conflicting uses for the error message.
 */
using System.Windows.Controls;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    /// <summary>
    /// Validates I/O Conflict with other Motion Axis
    /// </summary>
    public class IOConflictValidator : IValueValidator
    {
        /// <summary>
        /// Gets/Sets IOConflictValidator Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// PTO whose enable flags and port numbers are checked; Validate reads it on every call, so
        /// changes made to it after construction are picked up.
        /// </summary>
        public CIPMotion.PTO Pto { get; set; }

        /// <summary>
        /// cip motion property
        /// </summary>
        private CIPMotion cipMotion;

        /// <summary>
        /// Initializes a new instance of the <see cref="IOConflictValidator"/> class.
        /// </summary>
        /// <param name="name">The name of the validated parameter.</param>
        /// <param name="pto">The motion PTO.</param>
        public IOConflictValidator(string name, CIPMotion.PTO pto)
        {
            this.Name = name;
            this.Pto = pto;
            if (cipMotion == null)
            {
                // The lookup result may be null; every helper then returns false with empty
                // conflicts, so validation reports no conflict at all.
                cipMotion = DeviceInfo.Instance.FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
            }
        }

        /// <summary>
        /// Returns the formatted error text, or an empty string when there is no conflict; the
        /// boolean result of IsIOConflict is not used here.
        /// </summary>
        public string Validate()
        {
            string message = string.Empty;
            IsIOConflict(Pto, Name, out message);
            return message;
        }

        /// <summary>
        /// Determines whether there are any IO Conflict between MotionAxis or MotionAxis and Servo
        /// </summary>
        /// <param name="pto">Motion PTO</param>
        private bool IsIOConflict(CIPMotion.PTO pto, string parameter, out string message)
        {
            // An axis that is not activated never conflicts, whatever its ports are set to.
            if (!pto.AxisActivationFlag)
            {
                message = "";
                return false;
            }

            // conflicts receives the list of clashing uses from whichever helper is called; it is
            // only read when that helper returns true.
            string conflicts;
            string inputInUseByMotionAxisFormat = PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat;
            string outputInUseByMotionAxisFormat = PresentationAndUIRes.MotionAxisGeneralDeviceOutputStringFormat;
            // The dedicated-conflict format takes three arguments (port description, conflicting
            // uses, field label); the non-reusable format takes only the first two.
            string dedicatedIONFormat = PresentationAndUIRes.MotionDedicatedIOConflictErrorMessage;
            string nonReusableIOConflictErrorFormat = PresentationAndUIRes.MotionNonReusableIOConflictErrorMessage;
            // The parameter name picks which single signal is checked; a name not listed falls to
            // default and yields an empty message.
            switch (parameter)
            {
                // The dedicated-signal check runs before the sharing check, so when a port clashes
                // both ways only the dedicated message is shown.
                case "InPositionInputInput":
                    if (pto.InPosEn == UseSelection.Enabled &&
                        IsInputInUseAsDedicatedSignal(pto.InPosPort, out conflicts))
                    {
                        // Example: in-position on input 4 also used as another axis's home switch
                        // gives the port text from the input format, that axis's name, channel and
                        // home-switch label, then the in-position label.
                        message = string.Format(dedicatedIONFormat,
                                                string.Format(inputInUseByMotionAxisFormat, pto.InPosPort),
                                                conflicts,
                                                Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisGeneralInPositionInputCaption));
                        return true;
                    }
                    // In-position inputs may not be reused by a second in-position, home-marker or
                    // drive-ready signal; the helper treats a single use as allowed.
                    if (pto.InPosEn == UseSelection.Enabled &&
                        IsInPositionOrHomeMarkerInputInUseByOtherSignal(pto.InPosPort, out conflicts))
                    {
                        message = string.Format(nonReusableIOConflictErrorFormat,
                                                string.Format(inputInUseByMotionAxisFormat, pto.InPosPort), conflicts);
                        return true;
                    }
                    break;
                case "HomeMarkerInputPort":
                    if (pto.HomeMarkEn == UseSelection.Enabled &&
                        IsInputInUseAsDedicatedSignal(pto.HomeMarkPort, out conflicts))
                    {
                        message = string.Format(dedicatedIONFormat,
                                                string.Format(inputInUseByMotionAxisFormat, pto.HomeMarkPort),
                                                conflicts,
                                                Validators.GetFriendlyLabelName(
                                                    PresentationAndUIRes.MotionAxisHomingHomeMarkerInputCaption));
                        return true;
                    }
                    // Home marker follows the same two-step rule as the in-position input, with
                    // the home-marker caption as the field label.
                    if (pto.HomeMarkEn == UseSelection.Enabled &&
                        IsInPositionOrHomeMarkerInputInUseByOtherSignal(pto.HomeMarkPort, out conflicts))
                    {
                        message = string.Format(nonReusableIOConflictErrorFormat,
                                                string.Format(inputInUseByMotionAxisFormat, pto.HomeMarkPort),
                                                conflicts);
                        return true;
                    }
                    break;
                case "DriveReadyInput":
                    if (pto.ServoReadyEn == UseSelection.Enabled &&
                        IsInputInUseAsDedicatedSignal(pto.ServoReadyPort, out conflicts))
                    {
                        message = string.Format(dedicatedIONFormat,
                                                string.Format(inputInUseByMotionAxisFormat, pto.ServoReadyPort),
                                                conflicts,
                                                Validators.GetFriendlyLabelName(
                                                    PresentationAndUIRes.MotionAxisGeneralDriveReadyInputCaption));
                        return true;
                    }
                    // Drive ready uses its own sharing helper, which only objects when the port is
                    // also used as a home-marker or in-position input.
                    if (pto.ServoReadyEn == UseSelection.Enabled &&
                        IsDriveReadyInputInUseByNonReusableSignal(pto.ServoReadyPort, out conflicts))
                    {
                        message = string.Format(nonReusableIOConflictErrorFormat,
                                                string.Format(inputInUseByMotionAxisFormat, pto.ServoReadyPort),
                                                conflicts);
                        return true;
                    }
                    break;
                // Only the dedicated pulse and direction outputs are compared here; the drive
                // enable output has no sharing check.
                case "DriveEnableOutput":
                    if (pto.ServoOnEn == UseSelection.Enabled &&
                        IsOutputInUseAsDedicatedSignal(pto.ServoOnPort, out conflicts))
                    {
                        message = string.Format(dedicatedIONFormat,
                                                string.Format(outputInUseByMotionAxisFormat, pto.ServoOnPort),
                                                conflicts,
                                                Validators.GetFriendlyLabelName(
                                                    PresentationAndUIRes.MotionAxisGeneralDriveEnableOutputCaption));
                        return true;
                    }
                    break;
                default:
                    break;
            }

            // Reached when the signal is disabled, no helper found a clash, or the name matched no
            // case.
            message = "";
            return false;
        }

        /// <summary>
        /// Checks whether an output is in use by a dedicated signal
        /// </summary>
        /// <param name="port">Represents the output port number to be checked</param>
        private bool IsOutputInUseAsDedicatedSignal(ushort port, out string conflicts)
        {
            conflicts = string.Empty;

            // Without a CIPMotion object there are no axes to compare against.
            if (cipMotion == null)
            {
                return false;
            }
            foreach (var item in cipMotion.ConfiguredAxis)
            {
                // Unassigned axes hold no ports, so they are skipped.
                if (item.IsAxisUnAssigned)
                {
                    continue;
                }
                // The channel text is built before the port tests because both conflict strings
                // include it.
                string ptoChannelAsString = string.Format(PresentationAndUIRes.MotionAxisGeneralPTOChannelStringFormat,
                                                           item.Pto.MotionPtoId);
                // The pulse output is tested before the direction output, and the first axis that
                // matches ends the search; only one conflict is reported.
                if (port == item.Pto.PTOPort)
                {
                    // Builds text such as "AxisName (channel) - pulse output label".
                    conflicts = item.Name + " (" + ptoChannelAsString + ") - "
                                + Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                      .MotionAxisGeneralPulseOutputCaption);
                    return true;
                }
                if (port == item.Pto.PTODirPort)
                {
                    conflicts = item.Name + " (" + ptoChannelAsString + ") - "
                                + Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                      .MotionAxisGeneralDirectionOutputCaption);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether an input is in use by a dedicated signal
        /// </summary>
        /// <param name="port">Represents the input port number to be checked</param>
        private bool IsInputInUseAsDedicatedSignal(ushort port, out string conflicts)
        {
            conflicts = string.Empty;

            if (cipMotion == null)
            {
                return false;
            }
            // Axes are visited in ConfiguredAxis order, and the first enabled match among lower
            // limit, upper limit, home switch and touch probe is returned.
            foreach (var item in cipMotion.ConfiguredAxis)
            {
                if (item.IsAxisUnAssigned)
                {
                    continue;
                }
                string ptoChannelAsString = string.Format(PresentationAndUIRes.MotionAxisGeneralPTOChannelStringFormat,
                                                           item.Pto.MotionPtoId);
                // A limit or sensor whose enable flag is off is ignored even if its port number
                // equals the one being checked.
                if (item.Pto.LowerLimEn == UseSelection.Enabled && port == item.Pto.LowerLimPort)
                {
                    conflicts = item.Name + " (" + ptoChannelAsString + ") - "
                                + Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisLimitsLowerHardLimitCaption
                                + " " + Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisLimitsSwitchInputCaption));
                    return true;
                }
                if (item.Pto.UpperLimEn == UseSelection.Enabled && port == item.Pto.UpperLimPort)
                {
                    conflicts = item.Name + " (" + ptoChannelAsString + ") - "
                                + Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisLimitsUpperHardLimitCaption
                                + " " + Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisLimitsSwitchInputCaption));
                    return true;
                }
                if (item.Pto.HomeSenEn == UseSelection.Enabled && port == item.Pto.HomeSenPort)
                {
                    conflicts = item.Name + " (" + ptoChannelAsString + ") - "
                                + Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                      .MotionAxisHomingHomeSwitchInputCaption);
                    return true;
                }
                if (item.Pto.TouchProEn == UseSelection.Enabled && port == item.Pto.TouchProPort)
                {
                    conflicts = item.Name + " (" + ptoChannelAsString + ") - "
                                + Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                      .MotionAxisGeneralTouchProbeInputCaption);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether an input is in use by other signal
        /// </summary>
        /// <param name="port">Represents the input port number to be checked</param>
        private bool IsInPositionOrHomeMarkerInputInUseByOtherSignal(ushort port, out string conflicts)
        {
            // Counts every enabled home-marker, in-position and drive-ready use of the port across
            // all assigned axes.
            int numConflicts = 0;
            conflicts = string.Empty;

            if (cipMotion == null)
            {
                return false;
            }
            foreach (var item in cipMotion.ConfiguredAxis)
            {
                if (item.IsAxisUnAssigned)
                {
                    continue;
                }
                // One axis can add up to three entries here if several of its inputs share the
                // port.
                if (item.Pto.HomeMarkEn == UseSelection.Enabled && port == item.Pto.HomeMarkPort)
                {
                    // A separator is added only after the first entry, giving a comma-separated
                    // list.
                    if (!string.IsNullOrEmpty(conflicts))
                    {
                        conflicts += ", ";
                    }
                    conflicts += item.Name + " - " +
                                 Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                     .MotionAxisHomingHomeMarkerInputCaption);
                    numConflicts++;
                }
                if (item.Pto.InPosEn == UseSelection.Enabled && port == item.Pto.InPosPort)
                {
                    if (!string.IsNullOrEmpty(conflicts))
                    {
                        conflicts += ", ";
                    }
                    conflicts += item.Name + " - " +
                                 Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                     .MotionAxisGeneralInPositionInputCaption);
                    numConflicts++;
                }
                if (item.Pto.ServoReadyEn == UseSelection.Enabled && port == item.Pto.ServoReadyPort)
                {
                    if (!string.IsNullOrEmpty(conflicts))
                    {
                        conflicts += ", ";
                    }
                    conflicts += item.Name + " - " +
                                 Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                     .MotionAxisGeneralDriveReadyInputCaption);
                    numConflicts++;
                }
            }
            // One use is allowed; only a second use makes a conflict. Example: axis A home marker
            // on input 3 and axis B in-position on input 3 give a count of 2, the list "A - home
            // marker, B - in position." and true.
            if (numConflicts == 1)
            {
                // The single allowed use is cleared from the text so nothing is reported for it.
                conflicts = "";
            }
            else
            {
                // Also runs when the count is zero, leaving just "."; the result is false in that
                // case, so the caller ignores the text.
                conflicts += ".";
            }

            // Returns true only for two or more uses of the port.
            return numConflicts > 1;
        }

        /// <summary>
        /// Checks whether the Drive Ready input is in use by a non-reusable signal
        /// </summary>
        /// <param name="port">Represents the input port number to be checked</param>
        private bool IsDriveReadyInputInUseByNonReusableSignal(ushort port, out string conflicts)
        {
            // Unlike the in-position helper, this one uses a flag instead of a count, so one
            // matching home-marker or in-position use is enough.
            conflicts = string.Empty;

            if (cipMotion == null)
            {
                return false;
            }
            bool conflict = false;
            foreach (var item in cipMotion.ConfiguredAxis)
            {
                if (item.IsAxisUnAssigned)
                {
                    continue;
                }
                // A home-marker input on the same port as drive ready sets the conflict flag.
                if (item.Pto.HomeMarkEn == UseSelection.Enabled && port == item.Pto.HomeMarkPort)
                {
                    if (!string.IsNullOrEmpty(conflicts))
                    {
                        conflicts += ", ";
                    }
                    conflicts += item.Name + " - " +
                                 Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                     .MotionAxisHomingHomeMarkerInputCaption);
                    conflict = true;
                }
                // An in-position input on the same port also sets the flag.
                if (item.Pto.InPosEn == UseSelection.Enabled && port == item.Pto.InPosPort)
                {
                    if (!string.IsNullOrEmpty(conflicts))
                    {
                        conflicts += ", ";
                    }
                    conflicts += item.Name + " - " +
                                 Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                     .MotionAxisGeneralInPositionInputCaption);
                    conflict = true;
                }
                // Drive-ready uses are added to the list but do not set the flag, so several
                // drive-ready inputs may share a port. Example: axes A and B both drive-ready on
                // input 5 with nothing else there return false.
                if (item.Pto.ServoReadyEn == UseSelection.Enabled && port == item.Pto.ServoReadyPort)
                {
                    if (!string.IsNullOrEmpty(conflicts))
                    {
                        conflicts += ", ";
                    }
                    conflicts += item.Name + " - " +
                                 Validators.GetFriendlyLabelName(PresentationAndUIRes
                                                                     .MotionAxisGeneralDriveReadyInputCaption);
                }
            }
            // When no non-reusable signal matched, any drive-ready entries collected above are
            // discarded.
            if (!conflict)
            {
                conflicts = "";
            }
            else
            {
                // When a conflict was found, the list keeps all matching uses on the port,
                // drive-ready ones included, and ends with a period.
                conflicts += ".";
            }

            return conflict;
        }
    }
}
