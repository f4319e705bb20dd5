/*
 * Crack rows reuse BscanAdapter unchanged; a crack item's Clear calls MeasureCrack.DeleteByName
 * with the item's Name.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Jalbetor.Classes;

namespace Jalbetor.Adapters
{
    public class CrackAdapterItem : BscanAdapterItem
    {
        public override void Clear()
        {
            MeasureCrack.DeleteByName(this.Name);
        }
    }

    // реализация адаптера для трещин
    public class CrackAdapter : BscanAdapter
    {
        public CrackAdapter(IEnumerable<CrackAdapterItem> items) : base(items)
        {

        }
    }
}
