namespace Rss.Model
{
	using System;

	/// <summary>
	///		Represents an entity on the newsfeed.
	///		
	///		An entity can consist of a channel (group of newsfeeds)
	///		and an item (newsfeed).
	/// </summary>
	public abstract class RssEntity : IComparable
	{
		/// <summary>
		///		Age range options for filtered views.
		/// </summary>
		public enum AgeGroup 
		{ 
			All, 
			Last15Mins, 
			Last30Mins,
			LastHour, 
			Last90Mins, 
			LastTwoHours, 
			Last4Hours, 
			Last8Hours, 
			Last24Hours, 
			Last48Hours, 
			Last72Hours 
		};

		/// <summary>
		///		Describes names of age ranges used for query configuration.
		/// </summary>
		public static string[] AgeGroupNames = { "All Headlines", 
			"Last 15 Minutes", 
			"Last 30 Minutes", 
			"Last Hour", 
			"Last 90 Minutes", 
			"Last 2 Hours", 
			"Last 4 Hours", 
			"Last 8 Hours", 
			"Last 24 Hours",
			"Last 48 Hours", 
			"Last 72 Hours"};

		public static string ToAgeGroupName(AgeGroup ageGroup)
		{
			return AgeGroupNames[(int)ageGroup];
		}

		private string	strTitle;
		private string	strLink;
		private string	strRssLink;
		private string	strDescription;
		private string	encodedContent;
		private DateTime 	httpLastModified;
		private string 	httpEtag;
		private string dcCreator;
		private string dcSubject;
		private string dcPublisher;
		private string dcRights;

		public RssEntity()
		{
			httpEtag = ""; // can erase because of serializer bug
			httpLastModified = DateTime.MinValue;
			DcCreator = ""; // can erase because of serializer bug
			DcSubject = ""; // can erase because of serializer bug
			strTitle = "";
			strDescription = "";
			strLink = "";
			strRssLink = "";
			encodedContent = "";
		}

		public virtual string Title 
		{
			get { return strTitle; }
			set { strTitle = value; }
		}

		public string Link 
		{
			get { return strLink; }
			set { strLink = value; }
		}

		public virtual string RssLink 
		{
			get { return strRssLink; }
			set { strRssLink = value; }
		}

		public virtual string DcCreator
		{
			get { return dcCreator; }
			set { dcCreator = value; }
		}

		public virtual string DcSubject
		{
			get { return dcSubject; }
			set { dcSubject = value; }
		}

		public virtual string DcRights
		{
			get { return dcRights; }
			set { dcRights = value; }
		}

		public virtual string DcPublisher
		{
			get { return dcPublisher; }
			set { dcPublisher = value; }
		}

		public virtual string Description 
		{
			get 
			{ 
				if (strDescription != null)
				{
					return strDescription; 
				}
				return "";
			}
			set { strDescription = value; }
		}

		public virtual string EncodedContent 
		{
			get { return encodedContent; }
			set { encodedContent = value; }
		}

		public virtual string HttpEtag
		{
			get { return httpEtag; }
			set { httpEtag = value; }
		}

		public virtual DateTime HttpLastModified 
		{
			get { return httpLastModified;}
			set { httpLastModified = value; }
		}

		/// <summary>
		///		Returns a hash code used when collecting entities into the RssEntityCollection.
		///		We treat the title as the primary key. This could fail if there are 
		///		two identical titles on two different channels.
		/// </summary>
		public override int GetHashCode()
		{
			if (Title != null)
			{
				return Title.GetHashCode(); 
			}
			if (Description != null)
			{
				return Description.GetHashCode();
			}
			return base.GetHashCode();	
		}


		/// <summary>
		///		Returns an string representation of an entity useful for 
		///		listing entities in channel- or service-level menus.
		/// </summary>
		/// <returns>Title</returns>
		public override string ToString()
		{
			return Title;
		}

		/// <summary>
		///		Returns a description prefixed with the relative age. For 
		///		example, Yesterday, Today, 5 minutes ago.
		/// </summary>
		/// <returns>A prefixed string</returns>
		public virtual string RelativeAge()
		{
			TimeSpan age = DateTime.Now - HttpLastModified;
			if (age.TotalMinutes < 2)
			{
				return " 1 minute ago";
			}
			else if (age.TotalMinutes < 120)
			{
				return (int)age.TotalMinutes + " minutes ago";
			}
			else if (age.TotalHours < 24)
			{
				return age.Hours + " hours ago";
			}
			else if (age.TotalDays < 2)
			{
				return "yesterday";
			}
			else if (age.TotalDays > 90)
			{
				// We use HttpLastModified from the web server. Older
				// dates are most often inaccurate. We suprass as we
				// will revert to Description if the Age is empty.
				//
				return ""; 
			}
			else
			{
				return age.Days + " days ago";
			}
		}

		/// <summary>
		///  Tests whether or not this item was published since today minus ageGroup.
		/// </summary>
		public virtual bool PublishedSince(AgeGroup ageGroup)
		{
			// Is filtering for this feature off?				
			if (ageGroup == AgeGroup.All)
			{
				return true;
			}
			else
			{
				// Filteriing for this feature is on..

				DateTime filterDate = DateTime.Now;

				switch (ageGroup)
				{
					case AgeGroup.Last15Mins:
						// Limit to 15 minutes ago.
						filterDate = filterDate.AddMinutes(-15);
						break;

					case AgeGroup.Last30Mins:
						// Limit to 30 minutes ago.
						filterDate = filterDate.AddMinutes(-30);
						break;

					case AgeGroup.LastHour:
						// Limit to 1 hour ago.
						filterDate = filterDate.AddHours(-1);
						break;

					case AgeGroup.Last90Mins:
						filterDate = filterDate.AddMinutes(-90);
						break;

					case AgeGroup.LastTwoHours:
						filterDate = filterDate.AddHours(-2);
						break;

					case AgeGroup.Last4Hours:
						// Limit to 4 hours ago.
						filterDate = filterDate.AddHours(-4);
						break;

					case AgeGroup.Last8Hours:
						// Limit to 8 hours ago.
						filterDate = filterDate.AddHours(-8);
						break;

					case AgeGroup.Last24Hours:
						// Limit to 24 hours ago.
						filterDate = filterDate.AddDays(-1);
						break;

					case AgeGroup.Last48Hours:
						// Limit to 48 hours ago.
						filterDate = filterDate.AddDays(-2);
						break;
		
					case AgeGroup.Last72Hours:
						// Limit to 72 hours ago
						filterDate = filterDate.AddDays(-3);
						break;
							
					default:
						break;
				}
								
				return (this.HttpLastModified.CompareTo(filterDate) >= 0);
				
			}
			
		}

		/// <summary>
		///			Provides a display version of the title.
		/// </summary>
		public string AgedTitle()
		{
			return AnnotatedTitle(true, /* no length limit */ 0);
		}

		/// <summary>
		///			Provides a display version of the title.
		/// </summary>
		public string AnnotatedTitle(bool showAge, int maxLength)
		{
			System.Text.StringBuilder age;

			if (showAge)
			{
				age = new System.Text.StringBuilder(RelativeAge());
				if (age.Length > 0)
				{
					age.Insert(0, " (");
					age.Append(")");
				}
			}
			else
			{
				age = new System.Text.StringBuilder();
			}

			if (maxLength == 0)
			{
				return age.Insert(0, Title).ToString();
			}
			else
			{
				int allowedMaxLength = maxLength - age.Length;

				// Is a part of the title getting cropped? Add elipsis.
				//
				if (Title.Length > allowedMaxLength)
				{
					age.Insert(0, "...");
					allowedMaxLength -= 3;
				}

				age.Insert(0, Title.Substring(0, Math.Max(0, Math.Min(Title.Length, allowedMaxLength))));
				return age.ToString();
			}

		}

		/// <summary>
		///		Wrap the CompareTo in an interface for comparison of entities to facilitate the collecting of
		///		entities in feed databases. 
		/// </summary>
		public int CompareTo(Object obj)
		{
			RssEntity entity = (RssEntity)obj;
			return Title.CompareTo(entity.Title);
		}

		/// <summary>
		///		Used prior to emailing this entity. The emailer wants to work with RTF formatted content
		///		so it can insert the entity details.
		/// </summary>
		public string ToRtfString()
		{
			if (this is RssService)
			{
				return ((RssService)this).ToRtfString();
			}
			if (this is RssChannel)
			{
				return ((RssChannel)this).ToRtfString();
			}
			if (this is RssItem)
			{
				return ((RssItem)this).ToRtfString();
			}
			return "The preview template is missing.";
		}

		public virtual string BestDescription()
		{
			if (this.EncodedContent != null && this.EncodedContent != String.Empty)
			{
				return this.EncodedContent;
			}
			else if (this.Description != null)
			{
				return this.Description;
			}
			else
			{
				return null;
			}
		}

	}
}
