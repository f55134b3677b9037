/*
 * Answers a send-version command by publishing two version facts, one for this access service and
 * one for the overall product. HandleMessage yields both facts lazily, and Consume publishes each
 * of them and waits for all the publishes. The product fact reads its version from a local machine
 * registry value.
 */
namespace Ixdalin.Access.Api.Consumers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using Ixdalin.MessageBroker.Contracts.Commands.Versions;
    using Ixdalin.MessageBroker.Contracts.Facts.Versions;

    using MassTransit;

    using Microsoft.Extensions.Logging;
    using Microsoft.Win32; // for registry access

    internal class VersionConsumer : IConsumer<ISendVersionCommand>
    {
        private readonly ILogger<VersionConsumer> _logger;

        public VersionConsumer(ILogger<VersionConsumer> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <inheritdoc />
        public Task Consume(ConsumeContext<ISendVersionCommand> context)
        {
            // A null context or message completes at once without publishing anything.
            if (context?.Message == null)
            {
                return Task.CompletedTask;
            }

            _logger.LogDebug("Received version request");

            // The query is lazy: the facts are created and published only when Task.WhenAll
            // enumerates it.
            var events = this.HandleMessage(context.Message)
                .Where(version => version != null)
                .Select(version => context.Publish(version));

            // The returned task completes when both publishes finish and faults if either one
            // fails.
            return Task.WhenAll(events);
        }

        private IEnumerable<IVersionFact> HandleMessage(ISendVersionCommand cmd)
        {
            yield return this.CreateServiceVersionFact(cmd);
            yield return this.CreateProductVersionFact(cmd);
        }

        private IVersionFact CreateServiceVersionFact(ISendVersionCommand c)
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Version.ToString joins the assembly version's components with dots, for example
            // 1.2.0.0.
            var version = assembly.GetName().Version.ToString();

            var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return new VersionFact
            {
                Id = "AccessManagementSystemAccess",
                Name = "Access Management System Access Service",
                Description = @"Provides services related to Access Control for Access Management System.",
                IsApi = false,
                Version = version,
                ProductVersion = fileVersionInfo.ProductVersion
            };
        }

        /// <summary>
        /// AMS (Access Management System) version registry path.
        /// </summary>
        private const string AmsRegistryPath = @"SOFTWARE\WOW6432Node\Ixdalin Sicherheitssysteme\Access Management System\Access Management System - Server";

        private IVersionFact CreateProductVersionFact(ISendVersionCommand c)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return new VersionFact
            {
                Id = "AccessManagementSystem",
                Name = "Access Management System",
                Description = null,
                IsApi = false,
                Version = this.ReadAMSVersionFromRegistry(),
                ProductVersion = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}"
            };
        }

        private string ReadAMSVersionFromRegistry()
        {
            return ReadRegistry(AmsRegistryPath, "Version");
        }

        /// <summary>
        /// A null path or key throws before the registry is touched; a missing key, a non-string
        /// value or a failed read yields defaultValue, which is null for the AMS lookup.
        /// </summary>
        private static string ReadRegistry(string path, string key, string defaultValue = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            try
            {
                using var localMachine = Registry.LocalMachine.OpenSubKey(path);
                // The as string cast turns a non-string value, such as a DWORD, into null, which
                // then falls back to defaultValue.
                return localMachine is null ? defaultValue : localMachine.GetValue(key, defaultValue) as string ?? defaultValue;
                
            }
            catch
            {
                // Every exception from opening or reading the key is swallowed and turned into the
                // default.
                return defaultValue;
            }
        }


        private class VersionFact : IVersionFact
        {
            public string Id { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public bool IsApi { get; set; }

            public string Version { get; set; }

            public string ProductVersion { get; set; }
        }
    }
}
