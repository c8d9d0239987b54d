/*
 * Loads and describes timed groups of dance keys for the classical mode. ClassicalKeyQueue is an
 * animation node covering a time range. It writes that range, a judge time, a key count and one
 * child element per ClassicalKeyUnit to XML. When read back, it rebuilds the keys from those child
 * elements, or, when Common.CLASSICAL_USER_RANDOM_KEY is nonzero, ignores them and generates
 * KeyLevel random keys instead. When its animation begins it becomes the active queue of
 * ClassicalKeyLogic.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Movie;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.DanceMode
{
	public class ClassicalKeyUnit
	{	
		public int 							KeyID;
		public enumClassicalKeyValue		KeyValue;

		/// <summary>
		/// KeyID -1 and KeyValue COUNT mark a unit that has not been assigned yet; DeserialFromXml
		/// instead falls back to 0 for a missing index.
		/// </summary>
		public ClassicalKeyUnit ()
		{
			KeyID = -1;
			KeyValue = enumClassicalKeyValue.COUNT;
		}
	
		public override string ToString ()
		{
			// Produces text such as "<ID:2,Value:1> " with a trailing space, so the queue's
			// ToString can append units one after another.
			return "<ID:" + KeyID + ",Value:" + (int)KeyValue +">" + " ";
		}

		public void SerialToXml (XmlDocument document, XmlElement root)
		{
		}

		public void DeserialFromXml (XmlElement element)
		{
			// Reads the same "index" and "value" names that ClassicalKeyQueue.SerialToXml writes
			// for each key element; a missing value falls back to COUNT.
			KeyID = CMiscHelp.GetXmlElemInt (element, "index", 0);
			KeyValue = (enumClassicalKeyValue)CMiscHelp.GetXmlElemInt (element, "value", (int)enumClassicalKeyValue.COUNT);
		}
	}

	public class ClassicalKeyQueue : CAnimNode
	{
		/// <summary>
		/// One-based position read from XML; OnAnimBegin subtracts one to get the active queue
		/// index, so the default -1 becomes -2 there.
		/// </summary>
		public int QueueIndex;
		public float JudgeTime;
		/// <summary>
		/// Number of keys in the queue, saved as "keyCount"; in random mode it is also the number
		/// of keys generated.
		/// </summary>
		public int							KeyLevel;
		public List<ClassicalKeyUnit>	KeyData;

		public ClassicalKeyQueue ()
		{
			KeyLevel = 0;
			KeyData = new List<ClassicalKeyUnit>();
		}
		
		public override string ToString ()
		{
			string KeyString = string.Empty;
			foreach(var key in KeyData)
			{
				KeyString += key.ToString();
			}

			// The range comes from the CAnimNode start and end times that SerialToXml writes as
			// timeStart and timeEnd.
			Vector2 time = GetTimeRange();
			return "StartTime:" + time.x + ", EndTime:" + time.y + ", KeyData:[" + KeyString + "]\n";
		}

		public override string GetUniqueName ()
		{
			return "ClassicalKey";
		}

		public override void SerialToXml (XmlDocument document, ref XmlElement root)
		{
			root.SetAttribute ("index", QueueIndex.ToString ());
			root.SetAttribute ("timeStart", m_fTimeStart.ToString ());
			root.SetAttribute ("timeEnd", m_fTimeEnd.ToString ());
			// The attribute name "judegTime" must match the one DeserialFromXml reads, so renaming
			// it on one side alone would lose the value.
			root.SetAttribute("judegTime", JudgeTime.ToString());
			root.SetAttribute ("keyCount", KeyLevel.ToString ());

			// Null entries are skipped, so there can be fewer key elements than keyCount says.
			foreach (ClassicalKeyUnit Key in KeyData) {
				if (Key == null)
					continue;
				XmlElement Element = document.CreateElement ("key");
				root.AppendChild (Element);
				Element.SetAttribute ("index", Key.KeyID.ToString ());
				Element.SetAttribute ("value",  ((int)Key.KeyValue).ToString ());
			}
		}

		public override void DeserialFromXml (XmlElement element)
		{
			QueueIndex = CMiscHelp.GetXmlElemInt (element, "index", -1);
			m_fTimeStart = CMiscHelp.GetXmlElemFloat (element, "timeStart", 0);
			m_fTimeEnd = CMiscHelp.GetXmlElemFloat (element, "timeEnd", 0);
			JudgeTime = CMiscHelp.GetXmlElemFloat (element, "judegTime", 0);
			KeyLevel = CMiscHelp.GetXmlElemInt (element, "keyCount", 0);
			
			// In random mode the stored key elements are never read; the keys are generated from
			// keyCount alone.
			bool NewFunction = Common.CLASSICAL_USER_RANDOM_KEY != 0 ? true : false;
				
			XmlNodeList childs = element.ChildNodes;
			
			if(NewFunction)
			{
				// rand holds the previous key's value; starting it at 0 lets the first draw be
				// accepted at once.
				int id = 0;
				int rand = 0;
				for (int i = 0, iMax = KeyLevel; i < iMax; i++) 
				{
					ClassicalKeyUnit Key = new ClassicalKeyUnit();
					// IDs are numbered 1, 2, 3 and so on in generation order.
					Key.KeyID = ++id;
					int tempRand = CMathHelp.RandomRange(1,3);
					// Redraws until the value differs from the previous key's, so no two
					// neighbouring keys get the same value.
					while(tempRand == rand)
					{
						tempRand = CMathHelp.RandomRange(1,3);
					}
					Key.KeyValue = (enumClassicalKeyValue)tempRand;
					rand = tempRand;
					
					// Keys are appended; any entries already in KeyData are kept.
					KeyData.Add (Key);
				}
				
			}
			else
			{
				for (int i = 0, iMax = childs.Count; i < iMax; i++) 
				{
					// Child nodes that are not elements, such as text or comments, fail the cast
					// and are skipped.
					XmlElement KeyElement = childs [i] as XmlElement;
					if (KeyElement == null)
						continue;
					
					ClassicalKeyUnit Key = new ClassicalKeyUnit();
					Key.DeserialFromXml (KeyElement);
					
					KeyData.Add (Key);
				}
			}
		}

        public override void OnAnimBegin()
        {
            // QueueIndex is one-based, so queue 1 becomes active index 0.
            ClassicalKeyLogic.GetInstance().ActiveQueueIndex = QueueIndex - 1;
        }
	}
}
