/*
 * Plain serializable data shapes with no behavior. One is a postal location whose city, country
 * and province each carry an id, label and value. The other is a query listing spec ids, each with
 * its drawing ids, nested the way the objects nest.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class LocationData
    {
        public string address1;
        public string address2;
        public LocationInfo city;
        public LocationInfo country;
        public LocationInfo province;
        public string streetnumber;
        public string zipcode;

        [Serializable]
        public class LocationInfo
        {
            public int id;
            public string label;
            public string value;
        }
    }

    [Serializable]
    public class CopyMastersDrawingsToProjectQuery
    {
        public MastersSpecs[] specs;

        [Serializable]
        public class MastersSpecs
        {
            public int id;
            public MastersDrawings[] drawings;

            [Serializable]
            public class MastersDrawings
            {
                public int id;
            }
        }
    }
}
