/*
 * Orders schemas or property specs by DisplayOrder for sorting, with the kind of object fixed when
 * the comparer is built; a DisplayOrder of -1 sorts after every set value.
 */
using System.Collections;
using System.Collections.Generic;
using LansaRel.Core;

namespace LansaRel.Admin {
    class DisplayOrderComparer:IComparer {
        ComparisionType type;
        public DisplayOrderComparer(ComparisionType type) {
            this.type = type;
        }
        public int Compare(object x, object y) {
            int left = -1;
            int right = -1;
            // Any other comparison type leaves both sides at -1, so every pair compares equal.
            switch(type){
                case ComparisionType.PropertyDisplayOrder:
                    left = ((Schema.PropSpec)x).DisplayOrder;
                    right = ((Schema.PropSpec)y).DisplayOrder;
                    break;
                case ComparisionType.SchemaDisplayOrder:
                    left = ((Schema)x).DisplayOrder;
                    right = ((Schema)y).DisplayOrder;
                    break;
            }

            if(left == right) {
                return 0;
            }
            // Example: left -1 and right 3 gives 1, placing the unset entry last.
            if(left == -1) {
                return 1;
            }
            if(right == -1) {
                return -1;
            }
            if(left < right) {
                return -1;
            }
            else {
                return 1;
            }
        }
    }
}
