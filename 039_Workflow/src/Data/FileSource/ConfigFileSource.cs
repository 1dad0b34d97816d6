/*
 * Holds the application's configuration in memory. It loads the configuration lazily from
 * config.xml in the workflow documents folder, and falls back to a shared default Config when the
 * file is absent, unreadable or loads as null. Every change goes through Update, which swaps the
 * held Config and then raises the change event that matches the ConfigItemUpdated value, so
 * subscribers learn which part changed. Save writes the held Config back to the same location.
 * Until GetConfig or Update has run, the held Config is null.
 */
using System;
using Quaneren.Core.Logging;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Properties;
using System.IO;

// ReSharper disable PossibleNullReferenceException

namespace Workflow.Data.FileSource
{
    public class ConfigFileSource
    {
        /// <summary>
        /// Computed once at type initialization; loading and saving both use this single path.
        /// </summary>
        public static readonly string DefaultProductConfigLocation = Path.Combine(ApplicationContainer.WorkflowDocumentsPath, "config.xml");

        /// <summary>
        /// One shared instance: every fallback in GetConfig hands out this same object, so changes
        /// made to a returned default are also visible through DefaultConfig.
        /// </summary>
        public static readonly Config DefaultConfig = new Config();

        /// <summary>
        /// Null until GetConfig or Update runs; GetConfig treats null as the not-yet-loaded signal.
        /// </summary>
        private Config _config;

        #region Events------------------------------------------

        public EventHandler ConfigEnvironmentChanged;
        public EventHandler ConfigurationChanged;
        public EventHandler PatternPathChanged;
        public EventHandler ProductCreationPathsChanged;
        public EventHandler OrdersPathChanged;
        public EventHandler GroupChanged;
        public EventHandler DestinationChanged;
        public EventHandler ColumnConfigurationChanged;
        #endregion

        
        #region Event Methods-----------------------------------

        private void OnConfigEnvironmentChanged()
        {
            ConfigEnvironmentChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnConfigurationChanged()
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnPatternPathChangedChanged()
        {
            PatternPathChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnProductCreationPathsChanged()
        {
            ProductCreationPathsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnOrdersPathChanged()
        {
            OrdersPathChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDestinationChanged()
        {
            DestinationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnColumnConfigurationChanged()
        {
            ColumnConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        
        public Config GetConfig()
        {
            // Only a call made while the held value is still null touches the disk; later calls
            // return the cached object.
            if (_config == null)
            {
                if (!File.Exists(DefaultProductConfigLocation))
                {
                    Update(DefaultConfig, ConfigItemUpdated.UpdateAll);
                }
                else
                {
                    try
                    {
                        _config = Config.Load(DefaultProductConfigLocation);

                        if (_config == null)
                        {
                            // A null result from Config.Load is turned into an exception so the
                            // catch below handles it the same way as a read or parse failure.
                            throw new NullReferenceException();
                        }
                    }
                    catch (Exception e)
                    {
                        //Write to Error Log
                        Logger.LogException(e);

                        // The fallback goes through Update, so ConfigurationChanged fires during
                        // this read, before GetConfig returns.
                        Update(DefaultConfig, ConfigItemUpdated.UpdateAll);
                    }
                }
            }

            return _config;
        }

        public void Update(Config newConfig, ConfigItemUpdated itemUpdated)
        {
            try
            {
                _config = newConfig;
            }
            finally
            {
                // Runs after the assignment even if that throws; for a value not listed below, the
                // exception comes after _config has already been replaced.
                switch (itemUpdated)
                {
                    case ConfigItemUpdated.UpdateAll:
                        OnConfigurationChanged();
                        break;
                    case ConfigItemUpdated.PatternPath:
                        OnPatternPathChangedChanged();
                        break;
                    case ConfigItemUpdated.ProductCreationPath:
                        OnProductCreationPathsChanged();
                        break;
                    case ConfigItemUpdated.OrderPath:
                        OnOrdersPathChanged();
                        break;
                    case ConfigItemUpdated.Destinations:
                        OnDestinationChanged();
                        break;
                    case ConfigItemUpdated.ColumnConfiguration:
                        OnColumnConfigurationChanged();
                        break;
                    // FileNaming changes are stored but raise no event.
                    case ConfigItemUpdated.FileNaming:
                        break;
                    // An environment change raises both the environment event and the general
                    // ConfigurationChanged, in that order.
                    case ConfigItemUpdated.EnvironmentChanged:
                        OnConfigEnvironmentChanged();
                        OnConfigurationChanged();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(itemUpdated), itemUpdated, null);
                }
            }
        }

        public void Save()
        {
            // Writes the held object as it is, without loading first, so nothing on disk is merged
            // in.
            Config.Save(DefaultProductConfigLocation, _config);
        }
    }
}
