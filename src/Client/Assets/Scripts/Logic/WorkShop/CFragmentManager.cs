/*
 * Caches crafting formulas per target ID and holds the workshop window's selection and quantity
 * state, as a singleton created on first use. GetFormula answers from the m_FormulaList cache. On
 * a miss it issues a formula request and returns null; AddFormula later fills the cache and clears
 * the pending mark that m_TaskController uses to stop duplicate requests. Compose and decompose
 * requests are packed into a CDataArray behind a leading constant and flushed. The update-count
 * methods derive a maximum from a formula's first fragment and the owned prop amount, and
 * SelectedFragmentID depends on SelectedPrintID being set first.
 */
namespace ZaldaDor.Logic
{
    using ZaldaDor.Framework.Misc;
    using ZaldaDor.Framework.Task;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CFragmentManager : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// IDs whose formula request is outstanding; an ID is added when its request goes out and
        /// removed in AddFormula, so each ID has at most one pending request.
        /// </summary>
        private ITaskBase<int> m_TaskController;
        /// <summary>
        /// Formula sets keyed by target ID; an entry is written once and never replaced.
        /// </summary>
        private Dictionary<int, List<CFormula>> m_FormulaList;
        private bool m_IsNeedRefreshAll;
        /// <summary>
        /// The selection IDs below use -1 to mean nothing is selected.
        /// </summary>
        private int m_SelectedPrintID;
        private int m_SelectedPrintBarID;
        private int m_LastSelectedPrintID;
        private int m_SelectedFragmentID;
        private int m_SelectedFragmentBarID;
        private bool m_IsComposeFormulaReceived;
        /// <summary>
        /// Chosen update count, kept between 0 and the affordable maximum by
        /// SetUpdateMaterialCount; it is -1 until first set.
        /// </summary>
        private int m_FragmentUpdateCount;
        private int m_LastFragmentUpdateCount;
        private int m_SelectedEquipID;
        private int m_SelectedEquipBarID;
        private int m_LastSelectedEquipID;
        private bool m_IsDecomposeFormulaReceived;
        private static CFragmentManager s_Instance;

        /// <summary>
        /// Starts with -1 in every selection ID and registers the three workshop atlases with the
        /// base window before first use.
        /// </summary>
        private CFragmentManager()
        {
            this.m_TaskController = new ITaskBase<int>();
            this.m_FormulaList = new Dictionary<int, List<CFormula>>();
            this.m_IsNeedRefreshAll = false;
            this.m_SelectedPrintID = -1;
            this.m_SelectedPrintBarID = -1;
            this.m_LastSelectedPrintID = -1;
            this.m_SelectedFragmentID = -1;
            this.m_SelectedFragmentBarID = -1;

            this.m_IsComposeFormulaReceived = false;
            this.m_FragmentUpdateCount = -1;
            this.m_LastFragmentUpdateCount = -1;

            this.m_SelectedEquipID = -1;
            this.m_SelectedEquipBarID = -1;
            this.m_LastSelectedEquipID = -1;

            this.m_IsDecomposeFormulaReceived = false;

            base.m_descrip.m_bShow3DModel = false;
            base.PushAtlasMat("ui/Workshop/common/popupAll");
            base.PushAtlasMat("ui/Workshop/productionPanel/production");
            base.PushAtlasMat("ui/Workshop/resolvePanel/resolvePanel");
        }

        /// <summary>
        /// Scans every formula cached for destID and returns true on the first one that contains
        /// fragmentID; it returns false when nothing is cached yet, and it issues no request.
        /// </summary>
        public bool CheckFragment(int destID, int fragmentID)
        {
            List<CFormula> list = null;
            if (this.m_FormulaList.TryGetValue(destID, out list) && (list != null))
            {
                List<CFormula>.Enumerator enumerator = list.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    CFragment fregmentByID = enumerator.Current.GetFregmentByID(fragmentID);
                    if (fregmentByID != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void RequestCompose(int blueprintID)
        {
            this.RequestCompose(blueprintID, 1);
        }

        /// <summary>
        /// A non-positive blueprint or count shows a hint key and sends nothing; otherwise the
        /// constant, blueprint and count are pushed in that order and then flushed.
        /// </summary>
        public void RequestCompose(int blueprintID, int count)
        {
            if (blueprintID <= 0)
            {
                CMiscHelp.ShowMessageHint("workshop_select_blueprint_first", true);
            }
            else if (count <= 0)
            {
                CMiscHelp.ShowMessageHint("workshop_choose_compose_count", true);
            }
            else
            {
                CDataArray array = new CDataArray();
                array.Push(0x4b3);
                array.Push(blueprintID);
                array.Push(count);
                array.Flush();
            }
        }

        /// <summary>
        /// Skipped while a request for the same blueprint is still pending, so repeated lookups
        /// during a cache miss do not send repeated requests.
        /// </summary>
        public void RequestComposeFormula(int blueprintID)
        {
            if (!this.m_TaskController.IsProcessing(blueprintID))
            {
                CDataArray array = new CDataArray();
                array.Push(0x4b1);
                array.Push(blueprintID);
                array.Flush();
                this.m_TaskController.AddTask(blueprintID);
            }
        }

        /// <summary>
        /// Unlike the formula request, this has no pending check and no input validation.
        /// </summary>
        public void RequestDecompose(int itemBarID)
        {
            CDataArray array = new CDataArray();
            array.Push(0x4b4);
            array.Push(itemBarID);
            array.Flush();
        }

        public void RequestDecomposeFormula(int itemBarID)
        {
            if (!this.m_TaskController.IsProcessing(itemBarID))
            {
                CDataArray array = new CDataArray();
                array.Push(0x4b2);
                array.Push(itemBarID);
                array.Flush();
                this.m_TaskController.AddTask(itemBarID);
            }
        }

        /// <summary>
        /// Returns -1 when the formula isn't cached, and that lookup also issues a request; a
        /// cached formula without the fragment yields 0.
        /// </summary>
        public int GetFragmentNeedCount(int destID, int fragmentID)
        {
            CFormula formula = this.GetFormula(destID, false);
            if (formula == null)
            {
                return -1;
            }
            return formula.GetNeedCountByID(fragmentID);
        }

        public static CFragmentManager GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new CFragmentManager();
            }
            return s_Instance;
        }

        public CFormula GetFormula(int destID, bool isDecompose)
        {
            return this.GetFormula(destID, 0, isDecompose);
        }

        /// <summary>
        /// formulaID indexes the cached list, and 0 is the first formula. On a miss the request
        /// goes out and null is returned, so callers must ask again after AddFormula has run.
        /// </summary>
        public CFormula GetFormula(int destID, int formulaID, bool isDecompose)
        {
            if (destID <= 0)
            {
                return null;
            }
            List<CFormula> list = null;
            if (!this.m_FormulaList.TryGetValue(destID, out list))
            {
                if (isDecompose)
                {
                    // The decompose request is keyed by the selected equip bar ID, not by destID.
                    this.RequestDecomposeFormula(this.SelectedEquipBarID);
                }
                else
                {
                    this.RequestComposeFormula(destID);
                }
            }
            if ((list != null) && ((formulaID >= 0) && (formulaID < list.Count)))
            {
                return list[formulaID];
            }
            return null;
        }

        /// <summary>
        /// x is 1 when the count can go down and y is 1 when it can go up, and only the first
        /// fragment counts. Owning 7 with 3 needed gives maxCount 2, so count 1 yields (0,1) and
        /// count 2 yields (1,0); owning fewer than needed yields (0,0).
        /// </summary>
        public Vector2 GetUpdateMaterialState(int destID)
        {
            CFormula formula = this.GetFormula(destID, false);
            if (formula == null)
            {
                return new Vector2(0f, 0f);
            }
            CFragment fragmentByIndex = formula.GetFragmentByIndex(0);
            int configID = (fragmentByIndex != null) ? fragmentByIndex.ConfigID : -1;
            int needCountByIndex = formula.GetNeedCountByIndex(0);
            int propAmount = CPropManager.GetInstance().GetPropAmount(configID);
            if (needCountByIndex > propAmount)
            {
                return new Vector2(0f, 0f);
            }
            int maxCount = Mathf.FloorToInt((float) ((1f * propAmount) / ((float) needCountByIndex)));
            int canDecrease = (this.FragmentUpdateCount > 1) ? 1 : 0;
            int canIncrease = (this.FragmentUpdateCount < maxCount) ? 1 : 0;
            return new Vector2((float) canDecrease, (float) canIncrease);
        }

        /// <summary>
        /// Option 0 resets the count to 1, option 1 steps it down and option 2 steps it up, each
        /// clamped to 0..maxCount; any other value leaves the count unchanged. With count 2 and
        /// maxCount 2, option 2 keeps 2. When the formula is missing or unaffordable, the count
        /// drops to 0.
        /// </summary>
        public void SetUpdateMaterialCount(int destID, int option)
        {
            CFormula formula = this.GetFormula(destID, false);
            if (formula == null)
            {
                this.FragmentUpdateCount = 0;
                this.LastFragmentUpdateCount = -1;
            }
            else
            {
                CFragment fragmentByIndex = formula.GetFragmentByIndex(0);
                int configID = (fragmentByIndex != null) ? fragmentByIndex.ConfigID : -1;
                int needCountByIndex = formula.GetNeedCountByIndex(0);
                int propAmount = CPropManager.GetInstance().GetPropAmount(configID);
                if (needCountByIndex > propAmount)
                {
                    this.FragmentUpdateCount = 0;
                    this.LastFragmentUpdateCount = -1;
                }
                else
                {
                    int maxCount = Mathf.FloorToInt((float) ((1f * propAmount) / ((float) needCountByIndex)));
                    switch (option)
                    {
                        case 0:
                            this.FragmentUpdateCount = 1;
                            this.LastFragmentUpdateCount = -1;
                            break;

                        case 1:
                            this.FragmentUpdateCount = Mathf.Clamp(this.FragmentUpdateCount - 1, 0, maxCount);
                            break;

                        case 2:
                            this.FragmentUpdateCount = Mathf.Clamp(this.FragmentUpdateCount + 1, 0, maxCount);
                            break;
                    }
                }
            }
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_WorkShop;
        }

        /// <summary>
        /// Clamps the quality value into 1..5, so 0 maps to "wp1" and 7 maps to "wp5".
        /// </summary>
        public string SafeGetQualityResName(ItemQuality quality)
        {
            int level = Mathf.Clamp((int) quality, 1, 5);
            return ("wp" + level);
        }

        public void AddFormula(int destID, CFormula formula)
        {
            List<CFormula> formulaSet = new List<CFormula>();
            formulaSet.Add(formula);
            this.AddFormula(destID, formulaSet);
        }

        /// <summary>
        /// Clears the pending mark even when destID is already cached; in that case the new set is
        /// dropped and the first one is kept.
        /// </summary>
        public void AddFormula(int destID, List<CFormula> formulaSet)
        {
            this.m_TaskController.RemoveTask(destID);
            if (!this.m_FormulaList.ContainsKey(destID))
            {
                this.m_FormulaList.Add(destID, formulaSet);
            }
        }

        public static string DefaultMaterialLevel
        {
            get
            {
                return "3";
            }
        }

        public static string DefaultName
        {
            get
            {
                return "???";
            }
        }

        public bool IsNeedRefreshAll
        {
            get
            {
                return this.m_IsNeedRefreshAll;
            }
            set
            {
                this.m_IsNeedRefreshAll = value;
            }
        }

        public bool IsComposeFormulaReceived
        {
            get
            {
                return this.m_IsComposeFormulaReceived;
            }
            set
            {
                this.m_IsComposeFormulaReceived = value;
            }
        }

        public bool IsDecomposeFormulaReceived
        {
            get
            {
                return this.m_IsDecomposeFormulaReceived;
            }
            set
            {
                this.m_IsDecomposeFormulaReceived = value;
            }
        }

        public int SelectedPrintID
        {
            get
            {
                return this.m_SelectedPrintID;
            }
            set
            {
                this.m_SelectedPrintID = value;
            }
        }

        public int SelectedPrintBarID
        {
            get
            {
                return this.m_SelectedPrintBarID;
            }
            set
            {
                this.m_SelectedPrintBarID = value;
            }
        }

        public int LastSelectedPrintID
        {
            get
            {
                return this.m_LastSelectedPrintID;
            }
            set
            {
                this.m_LastSelectedPrintID = value;
            }
        }

        public int SelectedFragmentID
        {
            get
            {
                return this.m_SelectedFragmentID;
            }
            // Accepts the value only if a cached formula for the current SelectedPrintID contains
            // it and otherwise stores -1, so set the print ID first.
            set
            {
                this.m_SelectedFragmentID = this.CheckFragment(this.SelectedPrintID, value) ? value : -1;
            }
        }

        public int SelectedFragmentBarID
        {
            get
            {
                return this.m_SelectedFragmentBarID;
            }
            set
            {
                this.m_SelectedFragmentBarID = value;
            }
        }

        public int FragmentUpdateCount
        {
            get
            {
                return this.m_FragmentUpdateCount;
            }
            set
            {
                this.m_FragmentUpdateCount = value;
            }
        }

        public int LastFragmentUpdateCount
        {
            get
            {
                return this.m_LastFragmentUpdateCount;
            }
            set
            {
                this.m_LastFragmentUpdateCount = value;
            }
        }

        public int SelectedEquipID
        {
            get
            {
                return this.m_SelectedEquipID;
            }
            set
            {
                this.m_SelectedEquipID = value;
            }
        }

        public int SelectedEquipBarID
        {
            get
            {
                return this.m_SelectedEquipBarID;
            }
            set
            {
                this.m_SelectedEquipBarID = value;
            }
        }

        public int LastSelectedEquipID
        {
            get
            {
                return this.m_LastSelectedEquipID;
            }
            set
            {
                this.m_LastSelectedEquipID = value;
            }
        }
    }
}
