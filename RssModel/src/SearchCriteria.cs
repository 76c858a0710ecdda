/*
 * Holds the keyword search options: which fields to search and whether matches must be exact. The
 * search counts as enabled whenever Keywords is anything but the empty string.
 */
using System;

namespace Rss.Model
{
	public class SearchCriteria
	{
		public bool SearchChannel;
		public bool SearchHeadline;
		public bool SearchTitle;
		public bool SearchDescription;

		public bool ExactMatch;

		public string Keywords;

		public SearchCriteria()
		{
			SearchChannel = true;
			SearchHeadline = false;
			SearchTitle = true;
			SearchDescription = false;
			ExactMatch = true;
			Keywords = "";
		}

		public bool Enabled
		{
			get { return Keywords!=String.Empty; }
		}
	}
}
