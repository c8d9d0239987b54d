/*
 * Lays out score digits as sprite clones and stores ranking-list UI state in a lazily created
 * singleton. Both layout methods treat ObjZero as a template sprite. For each digit they reuse or
 * create a sibling named Number0, Number1 and so on under ObjZero's parent, set its sprite and
 * size from the atlas, and place it. Leftover higher-numbered siblings from a longer number are
 * then hidden. AdjustNumberLocation fills right to left and returns the next free x through
 * fXLabor. AdjustNumberLocationForFirst fills left to right with an F prefix.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CTopListItemManager
	{
		CTopListItemManager()
		{
			_top_list_type = enumTopListType.enumTaskType_Max;			
			_gameobj_list = new List<GameObject>();
			_last_click_user_id = -1;
			_last_click_page_index = -1;
			_last_click_item_index = -1;
		}	
		
		static CTopListItemManager s_instance = null;
		public static CTopListItemManager GetInstance()
		{
			if (s_instance == null)
			{
				s_instance = new CTopListItemManager();
				return s_instance;
			}
			return s_instance;
		}

		/// <summary>
		/// Returns the local scale for a rank photo size. Any other value gives Vector3.zero.
		/// </summary>
		public Vector3 GetPhotoSize(RankPhotoSize photo_size)
		{
			switch(photo_size)
			{
			case RankPhotoSize.PHOTO_SIZE_MAXIMUM:
				return new Vector3(386f,386f,1);
			case RankPhotoSize.PHOTO_SIZE_NORMAL:
				return new Vector3(190f,190f,1);
			case RankPhotoSize.PHOTO_SIZE_MINIMUM:
				return new Vector3(80f,80f,1);
			default:
				return Vector3.zero;
			}
		}


        /// <summary>
        /// Same as the full overload with bAutoPush set to true.
        /// </summary>
        public void AdjustNumberLocation(Transform ObjZero, long nSocreShow, string flag, ref float fXLabor) {
            AdjustNumberLocation(ObjZero, nSocreShow, flag, ref fXLabor, true);
        }

        /// <summary>
        /// flag is the sprite-name prefix. A null ObjZero or an empty flag leaves everything
        /// unchanged.
        /// </summary>
        public void AdjustNumberLocation(Transform ObjZero, long nSocreShow, string flag, ref float fXLabor, bool bAutoPush)
        {
            if (ObjZero == null || flag == String.Empty)
            {
                return;
            }
            String text = nSocreShow.ToString();

            GameObject SrcObj = ObjZero.gameObject;

            UISprite NumberSprite = SrcObj.GetComponent<UISprite>();
            // Texture size in pixels. Multiplied by a sprite's innerUV share below, it gives that
            // sprite's pixel size.
            float fWidth = NumberSprite.mainTexture.width;
            float fHeight = NumberSprite.mainTexture.height;

            int i = 0;          
            // i counts from the rightmost digit. For example, 305 puts 5 in Number0, 0 in Number1
            // and 3 in Number2.
            for ( ; i < text.Length; i++)
            {
                GameObject CopyObj;
                // Existing clones are found by name and keep their position. New clones start at
                // the template's position.
                Transform CloneTransform = ObjZero.parent.Find("Number" + i.ToString());

                if (null == CloneTransform)
                {
                    CopyObj = (GameObject)CMiscHelp.Instantiate(SrcObj);

                    CopyObj.transform.parent = ObjZero.parent;
                    CopyObj.name = "Number" + i.ToString();
                    CopyObj.transform.localPosition = new Vector3(SrcObj.transform.localPosition.x, SrcObj.transform.localPosition.y, SrcObj.transform.localPosition.z);
                    CloneTransform = CopyObj.transform;
                    // Only clones created here are recorded in _gameobj_list, and only when
                    // bAutoPush is true.
                    if (bAutoPush)
                    {
                        _gameobj_list.Add(CopyObj);
                    }
                }
                CloneTransform.gameObject.SetActive(true);

                string name = text.Substring(text.Length - i - 1, 1);
                UISprite CloneSprite = CloneTransform.GetComponent<UISprite>();
                CloneSprite.atlas = NumberSprite.atlas;
                CloneSprite.spriteName = flag + name;

                float sizeofgrid = fWidth * CloneSprite.innerUV.width;

                CloneTransform.localScale = new Vector3( sizeofgrid,
                                        fHeight * CloneSprite.innerUV.height, 1f);
                // The first digit keeps its own x and sets fXLabor one glyph width to its left, so
                // the incoming fXLabor is replaced before use. Each later digit sits at fXLabor
                // and moves it left by its own width. With Number0 at x 100 and 20-wide glyphs,
                // 305 puts 5 at 100, 0 at 80 and 3 at 60, leaving fXLabor at 40.
                if (i != 0)
                {  
                    CloneTransform.localPosition = new Vector3(fXLabor, CloneTransform.localPosition.y, CloneTransform.localPosition.z);
                    fXLabor = fXLabor - sizeofgrid;
                }
                else
                {
                    fXLabor = CloneTransform.localPosition.x - sizeofgrid;
                }
            }


            // i now equals the digit count. Clones beyond it, left over from an earlier and longer
            // number, are hidden.
            Transform CloneTransform_End = ObjZero.parent.Find("Number" + i.ToString());
            while (null != CloneTransform_End)
            {
                CloneTransform_End.gameObject.SetActive(false);
                i++;
                CloneTransform_End = ObjZero.parent.Find("Number" + i.ToString());
            }

			// Leaves one template-glyph width of space. With the example above and a 20-wide
			// template, fXLabor ends at 20.
			fXLabor = fXLabor - fWidth * NumberSprite.innerUV.width;
            
        }
        /// <summary>
        /// Left-to-right variant: digits go in reading order with sprite names "F" plus the digit.
        /// Every clone created here goes into _gameobj_list, and no position is returned.
        /// </summary>
        public void AdjustNumberLocationForFirst(Transform ObjZero, long nSocreShow)
        {
            if (ObjZero == null)
            {
                return;
            }
            String text = nSocreShow.ToString();

            GameObject SrcObj = ObjZero.gameObject;

            UISprite NumberSprite = SrcObj.GetComponent<UISprite>();
            float fWidth = NumberSprite.mainTexture.width;
            float fHeight = NumberSprite.mainTexture.height;

            float fXTemp = 0.0f;
            for (int i = 0; i < text.Length; i++)
            {
                GameObject CopyObj;
                Transform CloneTransform = ObjZero.parent.Find("Number" + i.ToString());

                if (null == CloneTransform)
                {
                    CopyObj = (GameObject)CMiscHelp.Instantiate(SrcObj);

                    CopyObj.transform.parent = ObjZero.parent;
                    CopyObj.name = "Number" + i.ToString();
                    CopyObj.transform.localPosition = new Vector3(SrcObj.transform.localPosition.x, SrcObj.transform.localPosition.y, SrcObj.transform.localPosition.z);
                    CloneTransform = CopyObj.transform;
                    _gameobj_list.Add(CopyObj);
                }
                CloneTransform.gameObject.SetActive(true);

                string name = text.Substring(i, 1);
                UISprite CloneSprite = CloneTransform.GetComponent<UISprite>();
                CloneSprite.atlas = NumberSprite.atlas;
                CloneSprite.spriteName = "F" + name;

                float sizeofgrid = fWidth * CloneSprite.innerUV.width;

                CloneTransform.localScale = new Vector3(sizeofgrid,
                                        fHeight * CloneSprite.innerUV.height, 1f);
                // With Number0 at x 100 and 20-wide glyphs, 305 puts 3 at 100, 0 at 120 and 5 at
                // 140.
                if (i != 0)
                {
                    CloneTransform.localPosition = new Vector3(fXTemp, CloneTransform.localPosition.y, CloneTransform.localPosition.z);
                    fXTemp += sizeofgrid;
                }
                else
                {
                    fXTemp = CloneTransform.localPosition.x + sizeofgrid;
                }

            }

            int j = text.Length;
            Transform CloneTransform_End = ObjZero.parent.Find("Number" + j.ToString());
            while (null != CloneTransform_End)
            {
                CloneTransform_End.gameObject.SetActive(false);
                j++;
                CloneTransform_End = ObjZero.parent.Find("Number" + j.ToString());
            }
        }

		/// <summary>
		/// Records the clones created by the layout methods.
		/// </summary>
		private List<GameObject> _gameobj_list;
		private enumTopListType _top_list_type;
		private long _last_click_user_id;
		private int _last_click_page_index;
		private int _last_click_item_index;
		#region Property
		public enumTopListType TopListType
		{
			get {return _top_list_type;}
			set {_top_list_type = value;}
		}
		public long LastUserID
		{
			get{return _last_click_user_id;}
			set{_last_click_user_id = value;}
		}
		public int LastPageIndex
		{
		get{return _last_click_page_index;}
			set{_last_click_page_index = value;}
		}
		public int LastItemIndex
		{
			get{return _last_click_item_index;}
			set{_last_click_item_index = value;}
		}
		#endregion
	}
}
