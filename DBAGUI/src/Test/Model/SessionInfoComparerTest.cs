/*
 * NUnit tests for SessionInfoComparer and MainFormController.Sort, with the sessions supplied by
 * two case-source methods named in TestCaseSource attributes. The compare tests check one fixed
 * pair of sessions in both directions. The sort test fills a fresh controller and sorts by IP
 * twice to check the switch from ascending to descending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DBACommon.Logic.Model;
using DBAGUI.Logic.GUI;
using DBAGUI.Logic.Model;
using DBAGUI.Logic.WCF;
using NUnit.Framework;

namespace DBAGUI.Test.Model
{
	[TestFixture]
	class SessionInfoComparerTest
	{
		[TestCaseSource("GetDataForCompareTests")]
		[Test(Description = "Tesy compare Ip Column of SessionInfo")]
		public void CompareTestForIpColumn(SessionInfo session1, SessionInfo session2)
		{
			// session1 has the lower IP, so ascending expects -1 and descending flips it to 1.
			var rest = new SessionInfoComparer("IpAddress", MainFormController.SortOrder.Ascending);
			var result = rest.Compare(session1, session2);
			
			Assert.AreEqual(-1, result);

			var rest1 = new SessionInfoComparer("IpAddress", MainFormController.SortOrder.Descending);
			var result1 = rest1.Compare(session1, session2);

			Assert.AreEqual(1, result1);

		}

		[Test(Description = "Tesy compare Site Name of SessionInfo")]
		[TestCaseSource("GetDataForCompareTests")]
		public void CompareTestForSiteName(SessionInfo session1, SessionInfo session2)
		{
			var rest = new SessionInfoComparer("SiteName", MainFormController.SortOrder.Ascending);
			var result = rest.Compare(session1, session2);

			// 'My site' sorts after 'Call Server'. The test pins the exact value 10, not just a
			// positive sign, so a comparer that returns only -1, 0 or 1 would fail here.
			Assert.AreEqual(10, result);

			var rest1 = new SessionInfoComparer("SiteName", MainFormController.SortOrder.Descending);
			var result1 = rest1.Compare(session1, session2);

			Assert.AreEqual(-10, result1);
		}

		[Test(Description = "Tesy Sort method for Sessions ")]
		[TestCaseSource("GetDataForSortSessionInfoTest")]
		public void SortSessionInfoTest(SessionInfo session1, SessionInfo session2, SessionInfo session3)
		{
			// A new controller has every column at None, so the first Sort is ascending.
			var mformcontroller = new MainFormController();

			mformcontroller.Sessions.Add(session1);
			mformcontroller.Sessions.Add(session2);
			mformcontroller.Sessions.Add(session3);

			mformcontroller.Sort("IpAddress");

			
			Assert.AreEqual(mformcontroller.Sessions[0], session2); //10.125.254.11- Call Server
			Assert.AreEqual(mformcontroller.Sessions[1], session3); //10.125.254.22- Call Server
			Assert.AreEqual(mformcontroller.Sessions[2], session1); //10.125.254.33- My site
			
			mformcontroller.Sort("IpAddress");
			
			Assert.AreEqual(mformcontroller.Sessions[0], session1); //10.125.254.33- My site
			Assert.AreEqual(mformcontroller.Sessions[1], session3); //10.125.254.22- Call Server
			Assert.AreEqual(mformcontroller.Sessions[2], session2); //10.125.254.11- Call Server
		}


		/// <summary>
		/// The two sessions differ only in IP and site name. The twelve constructor arguments end
		/// with the status, the reconnect flag and the site name.
		/// </summary>
		public IEnumerable GetDataForCompareTests()
		{
			
			 //Testcase for compare method
			
			var session1 = new SessionInfo("10.125.254.11", "admin", "admin", "ftp_login", "pass", 
											true, true, true, true, 
											SessionState.Connected, true, "My site");

			var session2 = new SessionInfo("10.125.254.22", "admin", "admin", "ftp_login", "pass",
									true, true, true, true,
									SessionState.Connected, true, "Call Server");

			var testCases = new List<TestCaseData>();

			testCases.Add(new TestCaseData(session1, session2));

			return testCases;
		}
		
		public IEnumerable GetDataForSortSessionInfoTest()
		{
			// The last octets 33, 11 and 22 all have the same length, so text order and numeric IP
			// order agree and the expected order holds either way.
			var session1 = new SessionInfo("10.125.254.33", "admin", "admin", "ftp_login", "pass",
										true, true, true, true,
										SessionState.Connected, true, "My site");

			var session2 = new SessionInfo("10.125.254.11", "admin", "admin", "ftp_login", "pass",
											true, true, true, true,
											SessionState.Connected, true, "Call Server");

			var session3 = new SessionInfo("10.125.254.22", "admin", "admin", "ftp_login", "pass",
									true, true, true, true,
									SessionState.Connected, true, "Call Server");

			var testCases = new List<TestCaseData>();

			testCases.Add(new TestCaseData(session1, session2, session3));

			return testCases;
		}

	}
}
