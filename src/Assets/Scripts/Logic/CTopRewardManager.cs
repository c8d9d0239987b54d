/*
 * Holds the reward tiers and title awards for each ranking type, loaded in one piece from a server
 * reply. RequestRewardList sends the request. PushRewardsList drops all cached data, parses the
 * reply into per-type lists of TopReward tiers and TopTitle entries, and then sets
 * IsRewardsDataReady. The getters look up a type key and an index (grade) in those lists, and
 * return 0 or null when either is missing.
 */
using System;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
	public class CTopRewardManager 
	{
		public class RewardItem
		{
            public RewardItem()
            {
                _item_id = 0;
                _item_count = 0;
                _item_valid = 0;
            }
            public int _item_id;
            public int _item_count;//单个物品数量
            public int _item_valid;//持续期
		};

		/// <summary>
		/// A rank range, with the items granted to ranks inside it.
		/// </summary>
		public class TopReward
		{
            public TopReward()
            {
                _min_rank = 0;
                _max_rank = 0;
                _items = new List<RewardItem>();
            }
            public int _min_rank;
            public int _max_rank;
            public List<RewardItem> _items;
		};

        public class TopTitle
        {
            public TopTitle()
            {
                _rank = 0;
                _title_id = 0;
            }
            public int _rank;
            public int _title_id;
        };

		private CTopRewardManager()
		{
            _top_rewards = new Dictionary<int, List<TopReward>>();
            _top_titles = new Dictionary<int, List<TopTitle>>();
            _is_reward_data_ready = false;
		}
		private static CTopRewardManager s_instance = null;
		public static CTopRewardManager GetInstance()
		{
			if(s_instance == null)
            {
                s_instance = new CTopRewardManager();
			}
			return s_instance;
		}
		
		public void RequestRewardList()
		{			
			CDataArray msg = new CDataArray();
			msg.Push(1210);//发送排行榜请求奖励列表协议
			msg.Flush();
		}
		/// <summary>
		/// Expected layout from index 1: a type count, then per type its one-based type and a tier
		/// count. Per tier come min rank, max rank, an item count and that many id, count and
		/// validity triples. Each type ends with a title count and that many rank and title id
		/// pairs.
		/// </summary>
		public void PushRewardsList(CDataArray msg)
		{
			if (msg == null)
            {
				return;
			}
            _top_rewards.Clear();
            _top_titles.Clear();
			Int32 nPos = 0;
            int type_count = msg.GetInt(++nPos);
			for(int i = 0; i < type_count; i++)
			{
				List<TopReward> rewards = new List<TopReward>();
                // Stored zero-based, so type 1 in the reply becomes key 0. A type that appears
                // twice keeps the later lists.
                int rank_type = msg.GetInt(++nPos) - 1;
				int rank_count = msg.GetInt(++nPos);
				for(int j = 0; j < rank_count; j++)
				{
					TopReward reward = new TopReward();
					reward._min_rank = msg.GetInt(++nPos);
					reward._max_rank = msg.GetInt(++nPos);
					int item_count = msg.GetInt(++nPos);
					for(int k = 0; k < item_count; k++)
					{
                        RewardItem item = new RewardItem();
						item._item_id = msg.GetInt(++nPos);
						item._item_count = msg.GetInt(++nPos);
                        item._item_valid = msg.GetInt(++nPos);
                        reward._items.Add(item);
                    }
                    rewards.Add(reward);
				}
                _top_rewards[rank_type] = rewards;

                List<TopTitle> titles = new List<TopTitle>();
                int title_count = msg.GetInt(++nPos);
                for (int j = 0; j < title_count; j++)
                {
                    TopTitle title = new TopTitle();
                    title._rank = msg.GetInt(++nPos);
                    title._title_id = msg.GetInt(++nPos);
                    titles.Add(title);
                }
                _top_titles[rank_type] = titles;
			}
			_is_reward_data_ready = true;
		}
		public int GetTotalRewardsCount(int top_type)
		{
            if (_top_rewards.ContainsKey(top_type))
            {
                return _top_rewards[top_type].Count;
            }
            return 0;
		}
		/// <summary>
		/// grade is the tier's position in reply order. The result is that tier's item count, or 0
		/// for an unknown type or grade.
		/// </summary>
		public int GetRewardsCountByGrade(int top_type, int grade)
		{
            if (!_top_rewards.ContainsKey(top_type))
            {
                return 0;
            }
            List<TopReward> rewards = _top_rewards[top_type];
            if (grade >= 0 && grade < rewards.Count)
            {
                return rewards[grade]._items.Count;
            }
            return 0;
		}
        public TopReward GetRewardsByGrade(int top_type, int grade)
        {
            if (!_top_rewards.ContainsKey(top_type))
            {
                return null;
            }
            List<TopReward> rewards = _top_rewards[top_type];
            if (grade >= 0 && grade < rewards.Count)
            {
                return rewards[grade];
            }
            return null;
        }


        public int GetTotalTitlesCount(int top_type)
        {
            if (_top_titles.ContainsKey(top_type))
            {
                return _top_titles[top_type].Count;
            }
            return 0;
        }
        /// <summary>
        /// grade indexes the type's titles in reply order.
        /// </summary>
        public TopTitle GetTitlesByGrade(int top_type, int grade)
        {
            if (!_top_titles.ContainsKey(top_type))
            {
                return null;
            }
            List<TopTitle> rewards = _top_titles[top_type];
            if (grade >= 0 && grade < rewards.Count)
            {
                return rewards[grade];
            }
            return null;
        }

		/// <summary>
		/// Set to true by PushRewardsList. The public setter can also clear it.
		/// </summary>
		public bool IsRewardsDataReady
		{
			get
			{
				return _is_reward_data_ready;
			}
			set
			{
				_is_reward_data_ready = value;
			}
		}
		
        private Dictionary<int, List<TopReward>> _top_rewards;
        private Dictionary<int, List<TopTitle>> _top_titles;
		private bool _is_reward_data_ready;
	}
}
