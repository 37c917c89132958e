using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// 	Defines the members that are common for all classes used to postprocess 
    /// 	copied images
    /// </summary>
    public interface ICopiedImagePostProcessor
    {
        /// <summary>
        /// Postprocesses the specified image based in the functionality of the relevant 
        /// node
        /// </summary>
        /// <param name="current">
        /// The image to postprocess
        /// </param>
        /// <param name="parentOperation">
        /// The operation object that is the parent of the current operation
        /// </param>
        /// <returns>
        /// The updated image
        /// </returns>
        PostProcessedImage PostProcess(PostProcessedImage current, OperationBase parentOperation);
    }
}
