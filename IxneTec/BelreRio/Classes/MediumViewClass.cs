/*
 * Pass-through: GetRecentCache creates a new MediumViewDisplayInteraction per call and returns its
 * list unchanged, including null on failure.
 */
using System.Collections.Generic;
using BelreRio.DAL.Notes;
using BelreRio.Objects;
using BelreRio.DAL.MediumViewDisplay;

namespace BelreRio.Classes
{
    public class MediumViewClass
    {
        public List<MediumViewDisplayObject> GetRecentCache(int count)
        {
            MediumViewDisplayInteraction objMediumView = new MediumViewDisplayInteraction();
            return objMediumView.GetRecentCache(count);
        }
    }
}
