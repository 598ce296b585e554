using System;
using System.Linq;
using AzureStorageManager.Constants;
using AzureStorageManager.ViewModels.Options;

namespace AzureStorageManager.Helpers
{
    /// <summary>
    /// The file type options, seeded from the default mappings, that uploads read.
    /// </summary>
    static class OptionsHelper
    {
        public static OptionsViewModel Options { get; } = new OptionsViewModel();

        static OptionsHelper()
        {
            foreach (var fileType in DefaultMappings.DefaultFileTypes)
                Options.FileTypes.Add(fileType);
        }

        /// <summary>
        /// Content type mapped to the extension (with its dot, any case), or null.
        /// </summary>
        public static string GetContentType(string extension)
        {
            return Options.FileTypes.ToArray()
                .FirstOrDefault(f => string.Equals(f.Extension, extension, StringComparison.OrdinalIgnoreCase))?.MIMEType;
        }
    }
}
