/*
 * Holds one loot drop as public data: a 3D location, a name and an amount, all set by the
 * constructor.
 */
using System;
using Microsoft.Xna.Framework;

namespace zombie_ops
{
    class Loot_Item
    {
        public Vector3 location;
        public String loot_name;
        public int loot_amt;
        public Loot_Item(Vector3 nloc, String nname, int namt)
        {
            location = nloc;
            loot_name = nname;
            loot_amt = namt;
        }
    }
}
