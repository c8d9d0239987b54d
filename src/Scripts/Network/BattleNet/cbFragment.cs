/*
 * Decodes workshop compose and decompose messages. Formula replies are turned into fee and
 * fragment records, stored in the fragment manager, and marked as received through per-kind flags.
 * Action replies only show a hint when the result code is not zero. Every read advances one shared
 * position counter, so fields must be read in wire order.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Net
{
    public static class cbFragment
    {
        /// <summary>
        /// Layout: item ID, group size, gold fee, diamond fee, fragment count, then (fragment ID,
        /// count) pairs.
        /// </summary>
        public static void cbResponseComposeFormula(CDataArray info)
        {
            int pos = 0;
            int itemID = info.GetInt(++pos);
            int groupSize = info.GetInt(++pos);

            List<CFormula> formulaGroup = new List<CFormula>();
            // With k fixed at 1, this loop body runs exactly once, so the group list always holds
            // a single formula.
            for (int k = 1, j = 0; j < k; j++)
            {
                CFormula formulaInfo = new CFormula(groupSize);
                int goldFee = info.GetInt(++pos);
                int diamondFee = info.GetInt(++pos);
                // The fee currency is chosen by whether gold is zero. Gold 0 with diamond 50 gives
                // DIAMOND 50. Gold 100 gives GOLD 100 whatever the diamond value is.
                if (goldFee == 0)
                {
                    formulaInfo.FeeType = enumCurrencyType.DIAMOND;
                    formulaInfo.FeeCount = diamondFee;
                }
                else
                {
                    formulaInfo.FeeType = enumCurrencyType.GOLD;
                    formulaInfo.FeeCount = goldFee;
                }

                int formulaSize = info.GetInt(++pos);
                for (int i = 0; i < formulaSize; i++)
                {
                    int formulaItemID = info.GetInt(++pos);
                    // Entries with an ID of zero or less are skipped and never added to the
                    // formula.
                    if (0 >= formulaItemID)
                    {
                        continue;
                    }
                    CFragment formulaItem = new CFragment(formulaItemID);
                    int formulaItemCount = info.GetInt(++pos);
                    formulaInfo.AddFragment(formulaItem, formulaItemCount);
                }

                formulaGroup.Add(formulaInfo);
            }
            CFragmentManager.GetInstance().AddFormula(itemID, formulaGroup);
            // The received flag is set after the formula is stored, so a reader that sees it can
            // look the formula up.
            CFragmentManager.GetInstance().IsComposeFormulaReceived = true;
        }

        /// <summary>
        /// Reads two fixed fragment slots, with no fee and no slot count on the wire.
        /// </summary>
        public static void cbResponseDecomposeFormula(CDataArray info)
        {
            int pos = 0;
            int itemID = info.GetInt(++pos);
            int groupSize = info.GetInt(++pos);

            CFormula formulaInfo = new CFormula();

            // The slot count is fixed at 2 here; groupSize is read only to keep the position
            // aligned.
            for (int i = 0; i < 2; i++)
            {
                int formulaItemID = info.GetInt(++pos);
                if (0 >= formulaItemID)
                {
                    continue;
                }
                CFragment formulaItem = new CFragment(formulaItemID);
                int formulaItemCount = info.GetInt(++pos);
                formulaInfo.AddFragment(formulaItem, formulaItemCount);
            }

            CFragmentManager.GetInstance().AddFormula(itemID, formulaInfo);
            CFragmentManager.GetInstance().IsDecomposeFormulaReceived = true;
        }

        /// <summary>
        /// A result of zero means success and shows nothing. Any other code picks a localized hint
        /// by suffix, for example 3 gives "workshop_compose_fail_3".
        /// </summary>
        public static void cbResponseCompose(CDataArray info)
        {
            int pos = 0;
            int itemID = info.GetInt(++pos);
            int success = info.GetInt(++pos, 1);
            if (0 != success)
            {
                CMiscHelp.ShowMessageHint("workshop_compose_fail_" + success, true);
            }
        }

        /// <summary>
        /// Uses the same result handling as compose, with the "workshop_decompose_fail_" key
        /// prefix.
        /// </summary>
        public static void cbResponseDecompose(CDataArray info)
        {
            int pos = 0;
            int itemID = info.GetInt(++pos);
            int success = info.GetInt(++pos, 1);
            if (0 != success)
            {
                CMiscHelp.ShowMessageHint("workshop_decompose_fail_" + success, true);
            }
        }
    }
}
