/*
 * Hands out a day's boxes one at a time in shuffled order. The list is reshuffled whenever the
 * cursor wraps to zero, so each box appears once per cycle before any repeats.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace Data {
    public class DailyBonusDay {
        public List<DailyBonusBox> boxes = new List<DailyBonusBox>();
        public DailyBonusBox mandatoryBox;

        public int dayIdx = 1;
        public int level = 1;

        private int boxIdx = 0;

        public DailyBonusDay() {
        }

        public DailyBonusBox randomBox {
            get {
                return GetRandomBox();
            }
        }

        /// <summary>
        /// Shuffling happens only when boxIdx is 0, meaning the start of each cycle. The modulo
        /// wraps the cursor, so with 3 boxes it runs 0, 1, 2, 0. An empty list makes the index
        /// lookup throw.
        /// </summary>
        private DailyBonusBox GetRandomBox() {
            if (boxIdx == 0) {
                boxes = boxes.OrderBy(a => System.Guid.NewGuid()).ToList();
            }

            DailyBonusBox result = boxes[boxIdx];

            ++boxIdx;
            boxIdx %= boxes.Count;

            return result;
        }
    }
}
