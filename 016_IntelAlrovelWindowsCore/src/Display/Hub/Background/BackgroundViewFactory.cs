using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Hub.Display.Background;
using Intel.Alrovel.Windows.Core.Extensions;

namespace Intel.Alrovel.Windows.Core.Display.Hub.Background
{
    /// <summary>
    /// Background Factory.
    /// </summary>
    public class BackgroundViewFactory : IBackgroundViewFactory
    {
        /// <summary>
        /// Gets the log manager.
        /// </summary>
        /// <value>The log manager.</value>
        public ILoggingManager LogManager { get; }

        /// <summary>
        /// Gets the created background views.
        /// </summary>
        /// <value>The created background views.</value>
        public Collection<IBackgroundView> CreatedBackgroundViews { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundViewFactory"/> class.
        /// </summary>
        /// <param name="logManager">The log manager.</param>
        /// <exception cref="System.ArgumentNullException">logManager</exception>
        public BackgroundViewFactory(ILoggingManager logManager)
        {
            // The log manager is required because every created view receives it.
            LogManager = logManager ?? throw new ArgumentNullException(nameof(logManager));
            // Every view this factory creates is kept here and never removed, so views stay
            // referenced for the factory's lifetime.
            CreatedBackgroundViews = new Collection<IBackgroundView>();
        }

        /// <summary>
        /// Creates the specified physical display.
        /// </summary>
        /// <param name="physicalDisplay">The physical display.</param>
        /// <returns><see cref="IBackgroundView" />.</returns>
        public IBackgroundView Create(PhysicalDisplay physicalDisplay)
        {
            Intel.Alrovel.UiControls.Hub.Display.Background.Background backgroundView = null;
            // WPF controls must be built on the UI thread. Invoke is synchronous, so
            // backgroundView is assigned before the return below, and it is null only if
            // construction throws, which Invoke rethrows to the caller.
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                backgroundView = new Intel.Alrovel.UiControls.Hub.Display.Background.Background(physicalDisplay, LogManager);
                CreatedBackgroundViews.Add(backgroundView);
            });
            return backgroundView;
        }

        /// <summary>
        /// Creates the specified  Ui instance.
        /// </summary>
        /// <param name="backgroundView">The background View.</param>
        /// <returns><see cref="System.Windows.FrameworkElement"/>.</returns>
        public System.Windows.FrameworkElement ToFrameworkElement(IBackgroundView backgroundView)
        {
            // Only views created by this factory's concrete type can be hosted; any other
            // implementation, or null, maps to null.
            if (backgroundView is Intel.Alrovel.UiControls.Hub.Display.Background.Background background)
            {
                return background;
            }

            return null;
        }
    }
}
