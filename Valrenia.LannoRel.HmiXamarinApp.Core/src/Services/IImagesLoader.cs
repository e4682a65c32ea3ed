using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    public interface IImagesLoader
    {
        /// <summary>
        /// Lets the user pick images; their file locations are handed to picturesAvailable, and
        /// assumeCancelled is called when the pick ends.
        /// </summary>
        Task<List<Uri>> OnLoadImages(int maxPixelDimension, int percentQuality, Action<List<Uri>> picturesAvailable, Action assumeCancelled);
    }
}
