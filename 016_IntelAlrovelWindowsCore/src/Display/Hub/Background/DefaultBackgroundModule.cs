/*
 * Shows a full-screen default background on every available hub display and keeps it in step with
 * settings supplied by the core. Load runs on the UI dispatcher, builds one view per physical
 * display through the view factory, applies the current configuration and asks the display manager
 * to allocate each view; the allocation callback records each granted view so that Unload can
 * release it. Settings arrive as a dictionary through OnCoreBackgroundPropertiesUpdated, are
 * copied into private fields by SetPropertyValues, and are pushed to every view as a
 * BackgroundUiProperties model together with the PIN. BackgroundActive and BackgroundInactive set
 * a shared flag that is combined with the configured visibility whenever views are refreshed, and
 * the view list is locked while it is iterated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Common.Module.Background;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.UiControls.Hub.Display.Background;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Extensions;
using ModuleType = Intel.Alrovel.Common.Module.Common.ModuleType;

namespace Intel.Alrovel.Windows.Core.Display.Hub.Background
{
    public class DefaultBackgroundModule : BackgroundModuleBase
    {
        #region Props

        private readonly IHubDisplayManager _displayManager;
        /// <summary>
        /// Token map handed to ParseTokens for the title and instructions text; "{maxoccupancy}"
        /// starts empty and is filled from the RoomCapacity property, while "{n}" maps to
        /// Environment.NewLine.
        /// </summary>
        public Dictionary<string, string> BackgroundParseableTokens { get; }
        private const string AllowedRoomCapacityToken = "{maxoccupancy}";
        private const string NewLineToken = "{n}";
        /// <summary>
        /// Holds the Visibility core property (default true); views are only shown when this and
        /// IsBackgroundActive are both true.
        /// </summary>
        private bool IsVisible { get; set; }
        /// <summary>
        /// Written only by BackgroundActive and BackgroundInactive; it starts true, so views built
        /// by Load are visible unless Visibility says otherwise.
        /// </summary>
        private bool IsBackgroundActive { get; set; }
        private Brush InstructionsColor { get; set; }
        private string InstructionsFont { get; set; }
        private Brush Color { get; set; }
        /// <summary>
        /// The constructor never sets this, so it stays null until an InstructionsPin property is
        /// received.
        /// </summary>
        private Brush PinColorInstructions { get; set; }
        private string ImageUrl { get; set; }
        private bool ImageStretched { get; set; }
        private bool ClockVisible { get; set; }
        /// <summary>
        /// Used only for the constructor defaults; SetPropertyValues creates its own
        /// BrushConverter.
        /// </summary>
        private BrushConverter Converter { get; }
        public string InstructionsTitle { get; private set; }
        public string Instructions { get; private set; }
        /// <summary>
        /// Set by OnCoreBackgroundInstructionsPinUpdated and passed next to the model on every
        /// SetBackgroundUi call.
        /// </summary>
        public string Pin { get; set; }
        public override System.Windows.Threading.Dispatcher CurrentUiDispatcher { get; set; }
        public override ModuleManifest ModuleManifest { get; }
        public override ModuleInfo ModuleInfo { get; }
        /// <summary>
        /// One view per physical display, rebuilt by Load, and also the lock object for every pass
        /// over the views.
        /// </summary>
        public Collection<IBackgroundView> DefaultBackgroundUis { get; set; }
        /// <summary>
        /// Views the display manager has granted: filled by the allocate callback, emptied by the
        /// deallocate callback, and locked while it is changed.
        /// </summary>
        public Collection<DisplayView> AllocatedViews { get; }
        public IBackgroundViewFactory BackgroundViewFactory { get; }
        public IDispatcherHelper DispatcherHelper { get; }
        /// <summary>
        /// Last dictionary received from the core, replaced as a whole on each update; keys missing
        /// from it leave the matching fields at their earlier values.
        /// </summary>
        public Dictionary<CoreBackgroundProperties, string> CoreBackgroundProperties { get; private set; }
        #endregion Props

        public DefaultBackgroundModule(
            IHubModuleRuntimeContext runtimeContext,
            IBackgroundViewFactory backgroundViewFactory,
            IDispatcherHelper dispatcherHelper,
            IHubDisplayManager displayManager) : base(runtimeContext)
        {
            // The base constructor has already received runtimeContext by the time this check
            // runs, so a null value is only caught after base construction.
            if (runtimeContext == null) { throw new ArgumentNullException(nameof(runtimeContext)); }

            _displayManager = displayManager ?? throw new ArgumentNullException(nameof(displayManager));

            BackgroundViewFactory = backgroundViewFactory ?? throw new ArgumentNullException(nameof(backgroundViewFactory));
            DispatcherHelper = dispatcherHelper ?? throw new ArgumentNullException(nameof(dispatcherHelper));

            // The same GUID identifies the manifest, the module info and every log entry this
            // class writes.
            ModuleManifest = new ModuleManifest(){ModuleId = new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"),ModuleType = Intel.Alrovel.Server.Manifest.ModuleType.Background};
            ModuleInfo = new ModuleInfo()
            {
                Id = new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"),
                ModuleType = ModuleType.Background,
                Name = nameof(DefaultBackgroundModule),
                Version = new Version(1, 0, 0, 0),
                SupportedPlatforms = ModuleSupportedPlatform.Windows,
                Vendor = "Alrovel"
            };

            DefaultBackgroundUis = new Collection<IBackgroundView>();
            AllocatedViews = new Collection<DisplayView>();
            CoreBackgroundProperties = new Dictionary<CoreBackgroundProperties, string>();
            Converter = new System.Windows.Media.BrushConverter();

            IsVisible = true;
            IsBackgroundActive = true;
            InstructionsTitle = string.Empty;
            Instructions = string.Empty;
            // Defaults used until SetPropertyValues overwrites them; "#000000" is an RGB hex value
            // and "#FF0071C5" carries an alpha byte first.
            InstructionsColor = (Brush) Converter.ConvertFromString("#000000");
            InstructionsFont = string.Empty;
            Color = (Brush) Converter.ConvertFromString("#FF0071C5");
            ImageUrl = string.Empty;
            ImageStretched = true;
            ClockVisible = true;
            BackgroundParseableTokens = new Dictionary<string, string>
            {
                {AllowedRoomCapacityToken, string.Empty},
                {NewLineToken, Environment.NewLine}
            };
        }

        /// <summary>
        /// Never blocks display sleep.
        /// </summary>
        public override bool OkToSleepDisplay() => true;

        public override void Load()
        {
            // Building views touches UI objects, so the whole pass runs on the dispatcher; the
            // second delegate is the error callback that logs under "At Load".
            DispatcherHelper.BeginInvokeAction(() =>
            {
                const HubDisplayViewType viewType = HubDisplayViewType.FullScreen;
                // Locks the display list first and the view list inside it; the other methods here
                // lock only the view list.
                lock (_displayManager.AvailableDisplays)
                {
                    lock (DefaultBackgroundUis)
                    {
                        // Drops views from any earlier Load; AllocatedViews is not touched here,
                        // so views allocated earlier stay recorded there.
                        DefaultBackgroundUis.Clear();

                        foreach (var physicalDisplay in _displayManager.AvailableDisplays)
                        {
                            var defaultBackgroundUi = BackgroundViewFactory.Create(physicalDisplay);
                            // Every view gets its instructions section on the right before it is
                            // configured.
                            defaultBackgroundUi.MoveInstructionsSectionToTheRight();
                            DefaultBackgroundUis.Add(defaultBackgroundUi);

                            // Applied before allocation so the view already shows the current
                            // settings and PIN when it is placed on the display.
                            ApplyBackgroundConfiguration(defaultBackgroundUi);

                            // CreateCoreAllocationInfo is called once per field; only the owner id
                            // survives, since FriendlyName is overwritten just after.
                            var hubAllocationInfo = new HubAllocationInfo
                            {
                                FriendlyName = DisplayUtils.CreateCoreAllocationInfo().FriendlyName,
                                ModuleOwnerId = DisplayUtils.CreateCoreAllocationInfo().ModuleOwnerId,
                                PhysicalDisplay = physicalDisplay,
                                ViewType = viewType
                            };
                            // The friendly name becomes "DefaultBackgroundModule", the runtime
                            // type name.
                            hubAllocationInfo.FriendlyName = GetType().Name;
                            // Allocation is asynchronous and reports through
                            // BackgroundUiAllocateCallback, so AllocatedViews can still be empty
                            // when Load returns.
                            _displayManager.AllocateUiInHubDisplayAsync(
                                BackgroundViewFactory.ToFrameworkElement(defaultBackgroundUi), 
                                hubAllocationInfo,
                                BackgroundUiAllocateCallback);
                        }
                    }
                }
            },
            exception =>
            {
                RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name, "At Load",
                    exception);
            });
        }

        public override void Unload()
        {
            DispatcherHelper.BeginInvokeAction(() =>
            {
                // Only views whose allocation succeeded are released; each one leaves
                // AllocatedViews in the deallocate callback once it succeeds.
                foreach (var allocatedView in AllocatedViews)
                {
                    _displayManager.DeallocateUiFromHubDisplayAsync(allocatedView, BackgroundUiDeallocateCallback);
                }
            },
                exception =>
                {
                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name, "At Unload",
                        exception);
                });
        }

        public override void BackgroundActive()
        {
            DispatcherHelper.BeginInvokeAction(() =>
                {
                    try
                    {
                        lock (DefaultBackgroundUis)
                        {
                            // The flag is set before the loop so later refreshes, which use
                            // IsVisible && IsBackgroundActive, keep the views shown.
                            IsBackgroundActive = true;
                            foreach (var defaultBackgroundUi in DefaultBackgroundUis)
                            {
                                // Shows every view without checking IsVisible; the next
                                // ApplyBackgroundConfiguration or UpdateInstructions combines both
                                // flags again.
                                defaultBackgroundUi.SetVisibility(true);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                            "At BackgroundActive",
                            exception);
                    }
                },
                exception =>
                {
                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                        "At BackgroundActive",
                        exception);
                });
        }

        public override void BackgroundInactive()
        {
            DispatcherHelper.BeginInvokeAction(() =>
                    {
                        try
                        {
                            lock (DefaultBackgroundUis)
                            {
                                // Once false, refreshes keep every view hidden whatever Visibility
                                // says, until BackgroundActive runs.
                                IsBackgroundActive = false;
                                foreach (var defaultBackgroundUi in DefaultBackgroundUis)
                                {
                                    defaultBackgroundUi.SetVisibility(false);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                                "At BackgroundInactive",
                                exception);
                        }
                    },
                (exception) =>
                {
                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                        "At BackgroundInactive",
                        exception);
                });
        }

        //Called when pin is updated
        public override void OnCoreBackgroundInstructionsPinUpdated(Common.Core.KeyValuePair property)
        {
            DispatcherHelper.BeginInvokeAction(() =>
            {
                try
                {
                    // Keys are compared ignoring case, so "pin" and "Pin" are accepted; any other
                    // key returns without changes.
                    if (!property.Key.Equals("PIN", StringComparison.OrdinalIgnoreCase)) {
                        return;
                    }

                    Pin = property.Value;
                    // Refreshes text and PIN only; core properties are not re-read here, so the
                    // fields keep their current values.
                    UpdateInstructions();
                }
                catch (Exception exception)
                {
                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                        "At OnCoreBackgroundInstructionsPinUpdated",
                        exception);
                }
            },
            exception =>
            {
                RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                    "At OnCoreBackgroundInstructionsPinUpdated",
                    exception);
            });
            
        }

        public override void OnCoreBackgroundPropertiesUpdated(Dictionary<CoreBackgroundProperties, string> coreProperties)
        {
            // The dictionary is passed to the helper as an argument and reaches the lambda as
            // properties.
            DispatcherHelper.BeginInvokeActionArgs(properties => {
                try
                {
                    lock (CoreBackgroundProperties)
                    {
                        // A null dictionary becomes an empty one; SetPropertyValues then changes
                        // nothing and the views are refreshed with the values already held.
                        CoreBackgroundProperties = properties ?? new Dictionary<CoreBackgroundProperties, string>();
                    }

                    lock (DefaultBackgroundUis)
                    {
                        foreach (var defaultBackgroundUi in DefaultBackgroundUis)
                        {
                            // Each view gets the same settings; with three displays
                            // SetPropertyValues and the token parsing run three times.
                            ApplyBackgroundConfiguration(defaultBackgroundUi);
                        }
                    }
                }
                catch (Exception exception)
                {
                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                        "At OnCoreBackgroundPropertiesUpdated, DispatcherHelper",
                        exception);
                }
            },
            coreProperties,
            exception =>
            {
                RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                    "At OnCoreBackgroundPropertiesUpdated, DispatcherHelper",
                    exception);
            });
        }

        /// <summary>
        /// Per-display activation is ignored; only the whole-background calls change visibility.
        /// </summary>
        public override void OnPartialBackgroundActive(PhysicalDisplay physicalDisplay)
        {
        }

        public override void OnPartialBackgroundInactive(PhysicalDisplay physicalDisplay)
        {
        }

        public void BackgroundUiAllocateCallback(HubAllocationResult hubAllocationResult)
        {
            // A null result is handled the same as an unsuccessful one and only logged.
            if (hubAllocationResult != null && hubAllocationResult.Success)
            {
                lock (AllocatedViews)
                {
                    // Locked because the callback may run on a thread other than the dispatcher.
                    AllocatedViews.Add(hubAllocationResult.AllocatedView);
                }
            }
            else
            {
                RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), LogLevel.Error,
                    GetType().Name, "Unable to allocate BackgroundUi.");
            }
        }

        public void BackgroundUiDeallocateCallback(HubAllocationResult hubDeallocationResult)
        {
            if (hubDeallocationResult != null && hubDeallocationResult.Success)
            {
                lock (AllocatedViews)
                {
                    // A failed deallocation keeps the view in the list, so a later Unload tries it
                    // again.
                    AllocatedViews.Remove(hubDeallocationResult.AllocatedView);
                }
            }
            else
            {
                RuntimeContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), LogLevel.Error,
                    GetType().Name, "Unable to deallocate BackgroundUi.");
            }
        }

        private void ApplyBackgroundConfiguration(IBackgroundView backgroundUi)
        {
            try
            {
                // Copies the current core properties into the fields before the text is parsed, so
                // the title and instructions come from the dictionary whenever it holds those
                // keys.
                SetPropertyValues();

                // Both strings are written back to their properties, so what gets parsed next time
                // is this result unless SetPropertyValues reassigns the raw text first.
                Instructions = Instructions.ParseTokens(BackgroundParseableTokens);
                InstructionsTitle = InstructionsTitle.ParseTokens(BackgroundParseableTokens);

                // Visibility is reapplied from the Visibility property each time, but stays
                // hidden while the background is inactive.
                backgroundUi.SetVisibility(IsVisible && IsBackgroundActive);
                // Sent after visibility so the view receives a fresh model built from the fields
                // as they stand now.
                backgroundUi.SetBackgroundUi(CreateBackgroundUiModel(), Pin);
            }
            catch (Exception exception)
            {
                // Errors are logged and not rethrown, so a failure on one view does not stop the
                // loops in Load or OnCoreBackgroundPropertiesUpdated.
                RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                    "At ApplyBackgroundConfiguration", exception);
            }
        }

        private BackgroundUiProperties CreateBackgroundUiModel()
        {
            // Builds a new model from the fields at call time; PinColor is null if no
            // InstructionsPin property has arrived yet.
            return new BackgroundUiProperties()
            {
                Title = InstructionsTitle,
                Instructions = Instructions,
                InstructionsColor = InstructionsColor,
                Font = InstructionsFont,
                Color = Color,
                ImageUrl = ImageUrl,
                IsBackgroundClockVisible = ClockVisible,
                IsBackgroundImageStretched = ImageStretched,
                PinColor = PinColorInstructions
            };
        }

        private void SetPropertyValues()
        {
            var converter = new BrushConverter();
            // Only keys present in the dictionary are applied; keys not listed in the switch are
            // skipped without any logging.
            foreach (var coreProperty in CoreBackgroundProperties)
            {
                try
                {
                    switch (coreProperty.Key)
                    {
                        // Convert.ToBoolean accepts "true" or "False" in any case, and a null
                        // string gives false; "1" or "yes" throws FormatException, which the catch
                        // below logs.
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.Visibility: IsVisible = Convert.ToBoolean(coreProperty.Value);
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.InstructionsTitle: InstructionsTitle = coreProperty.Value;
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.Instructions: Instructions = coreProperty.Value;
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.InstructionsPin:
                            // BrushConverter throws on text it cannot read as a brush, for example
                            // "notacolor"; the previous brush is then kept.
                            PinColorInstructions = (Brush) converter.ConvertFromString(coreProperty.Value);
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.InstructionsColor:
                            InstructionsColor = (Brush) converter.ConvertFromString(coreProperty.Value);
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.InstructionsFont: InstructionsFont = coreProperty.Value;
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.Color:Color = (Brush) converter.ConvertFromString(coreProperty.Value);
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.Image: ImageUrl = coreProperty.Value;
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.Stretch: ImageStretched = Convert.ToBoolean(coreProperty.Value);
                            break;
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.Clock: ClockVisible = Convert.ToBoolean(coreProperty.Value);
                            break;
                        // Only updates the token map; the shown text changes when ParseTokens next
                        // runs over the title and instructions.
                        case Intel.Alrovel.Common.Display.Hub.CoreBackgroundProperties.RoomCapacity:
                            BackgroundParseableTokens[AllowedRoomCapacityToken] = coreProperty.Value;
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // The catch sits inside the loop, so a bad value is logged with its key and
                    // value and the remaining entries are still applied.
                    RuntimeContext.LogManager.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4"), GetType().Name,
                        "At SetPropertyValues, " + $"Key:{coreProperty.Key}. Value: {coreProperty.Value}", exception);
                }
            }
        }

        private void UpdateInstructions()
        {
            // Same lock as the other passes over the views, so a PIN refresh cannot run while Load
            // is rebuilding the list.
            lock (DefaultBackgroundUis)
            {
                Instructions = Instructions.ParseTokens(BackgroundParseableTokens);
                InstructionsTitle = InstructionsTitle.ParseTokens(BackgroundParseableTokens);

                foreach (var defaultBackgroundUi in DefaultBackgroundUis)
                {
                    // Uses the same visibility rule as ApplyBackgroundConfiguration, so a PIN
                    // update can hide a view that BackgroundActive showed while IsVisible is
                    // false.
                    defaultBackgroundUi.SetVisibility(IsVisible && IsBackgroundActive);
                    defaultBackgroundUi.SetBackgroundUi(CreateBackgroundUiModel(), Pin);
                }
            }
        }
    }
}
