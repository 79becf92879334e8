/*
 * Collects the highlights that one pass over the video queue finished; the list starts empty.
 */
using SynoNo.Data.PersistenceModels;
using System.Collections.Generic;

namespace SynoNo.Data.Dto
{
    public class ProcessVideoQueueResult
    {
        public List<Highlight> Highlights { get; set; }

        public ProcessVideoQueueResult()
        {
            Highlights = new List<Highlight>();
        }
    }
}
