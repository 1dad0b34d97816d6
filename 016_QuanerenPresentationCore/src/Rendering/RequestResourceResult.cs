/*
 * Carries the answer to a resource request, in one of two forms: a ready resource under its id, or
 * a Granted or Denied processing decision with a key. The second constructor rejects None and
 * leaves Resource as a fresh FictitiousVisual, so Resource is never null from that path. The first
 * constructor sets no processing key or state.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering {
    public class RequestResourceResult {
        public Guid ProcessingKey
        {
            get;
        } = Guid.Empty;

        public VisualResource Resource
        {
            get;
        } = new FictitiousVisual();

        public RequestResourceResult(object resourceId, VisualResource resource) {
            ResourceId = resourceId;
            Resource = resource;
        }
        
        public RequestResourceResult(object resourceId, ResourceProcessingState processingState, Guid processingKey) {
            if (processingState == ResourceProcessingState.None) {
                throw new ArgumentException(
                    "Processing state can not be None, only Granted or Denied.");
            }

            ResourceId = resourceId;
            ProcessingState = processingState;
            ProcessingKey = processingKey;
        }

        public object ResourceId {
            get;
        }

        public ResourceProcessingState ProcessingState {
            get;
        }
    }
}
