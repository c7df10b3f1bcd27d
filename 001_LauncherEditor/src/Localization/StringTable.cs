/*
 * Serves 227 fixed strings, indices 3932 through 4158, with one accessor for each. Every accessor
 * reads its own slot of the shared cache array and returns it if it is not null. Only a null slot
 * leads to a call to dui with the same index, a start offset and a length, and that result is
 * returned. The offsets chain without gaps: each one is the previous offset plus the previous
 * length. The whole set therefore spans 86380 to 109544, or 23164 units.
 */
namespace Localization
{
	internal partial class StringTable
	{
		/// <summary>
		/// First entry in this range: on a null slot 3932, dui is asked for 44 units starting at
		/// 86380, the base of the span these accessors cover.
		/// </summary>
		public static string GetString3932()
		{
			// The null-coalescing operator evaluates dui only when cache[3932] is null; a non-null
			// slot is returned as is and dui is not called.
			return cache[3932] ?? dui(3932, 86380, 44);
		}

		/// <summary>
		/// Offset 86424 is 86380 plus the 44 units of entry 3932, the same rule that fixes every
		/// later offset.
		/// </summary>
		public static string GetString3933()
		{
			return cache[3933] ?? dui(3933, 86424, 141);
		}

		/// <summary>
		/// Starts at 86565 (86424 + 141) and runs 303 units, ending at 86868, where entry 3935
		/// begins.
		/// </summary>
		public static string GetString3934()
		{
			return cache[3934] ?? dui(3934, 86565, 303);
		}

		public static string GetString3935()
		{
			return cache[3935] ?? dui(3935, 86868, 33);
		}

		public static string GetString3936()
		{
			return cache[3936] ?? dui(3936, 86901, 29);
		}

		public static string GetString3937()
		{
			return cache[3937] ?? dui(3937, 86930, 20);
		}

		public static string GetString3938()
		{
			return cache[3938] ?? dui(3938, 86950, 27);
		}

		/// <summary>
		/// Largest entry here: 17232 units from 86977, ending at 104209, which is why entry 3940's
		/// offset jumps by more than seventeen thousand.
		/// </summary>
		public static string GetString3939()
		{
			return cache[3939] ?? dui(3939, 86977, 17232);
		}

		/// <summary>
		/// Takes 768 units from 104209; its end, 104977, is where the three 2-unit entries that
		/// follow begin.
		/// </summary>
		public static string GetString3940()
		{
			return cache[3940] ?? dui(3940, 104209, 768);
		}

		/// <summary>
		/// First of three back-to-back 2-unit entries (3941 to 3943) at 104977, 104979 and 104981.
		/// Offsets are literals, so changing any length means moving every later offset to keep the
		/// chain.
		/// </summary>
		public static string GetString3941()
		{
			return cache[3941] ?? dui(3941, 104977, 2);
		}

		public static string GetString3942()
		{
			return cache[3942] ?? dui(3942, 104979, 2);
		}

		public static string GetString3943()
		{
			return cache[3943] ?? dui(3943, 104981, 2);
		}

		/// <summary>
		/// After the 2-unit run, the chain resumes at 104983 (104981 + 2) with 23 units.
		/// </summary>
		public static string GetString3944()
		{
			return cache[3944] ?? dui(3944, 104983, 23);
		}

		public static string GetString3945()
		{
			return cache[3945] ?? dui(3945, 105006, 43);
		}

		public static string GetString3946()
		{
			return cache[3946] ?? dui(3946, 105049, 13);
		}

		public static string GetString3947()
		{
			return cache[3947] ?? dui(3947, 105062, 19);
		}

		public static string GetString3948()
		{
			return cache[3948] ?? dui(3948, 105081, 10);
		}

		public static string GetString3949()
		{
			return cache[3949] ?? dui(3949, 105091, 15);
		}

		public static string GetString3950()
		{
			return cache[3950] ?? dui(3950, 105106, 24);
		}

		public static string GetString3951()
		{
			return cache[3951] ?? dui(3951, 105130, 18);
		}

		/// <summary>
		/// Offset 105148 comes from entry 3951 (105130 + 18); at 77 units this is the longest of
		/// the entries from 3941 to 4158.
		/// </summary>
		public static string GetString3952()
		{
			return cache[3952] ?? dui(3952, 105148, 77);
		}

		public static string GetString3953()
		{
			return cache[3953] ?? dui(3953, 105225, 29);
		}

		/// <summary>
		/// A 7-unit entry at 105254, which is 105225 plus the 29 units of entry 3953.
		/// </summary>
		public static string GetString3954()
		{
			return cache[3954] ?? dui(3954, 105254, 7);
		}

		public static string GetString3955()
		{
			return cache[3955] ?? dui(3955, 105261, 44);
		}

		public static string GetString3956()
		{
			return cache[3956] ?? dui(3956, 105305, 42);
		}

		public static string GetString3957()
		{
			return cache[3957] ?? dui(3957, 105347, 15);
		}

		public static string GetString3958()
		{
			return cache[3958] ?? dui(3958, 105362, 25);
		}

		public static string GetString3959()
		{
			return cache[3959] ?? dui(3959, 105387, 34);
		}

		public static string GetString3960()
		{
			return cache[3960] ?? dui(3960, 105421, 26);
		}

		public static string GetString3961()
		{
			return cache[3961] ?? dui(3961, 105447, 26);
		}

		public static string GetString3962()
		{
			return cache[3962] ?? dui(3962, 105473, 30);
		}

		public static string GetString3963()
		{
			return cache[3963] ?? dui(3963, 105503, 28);
		}

		/// <summary>
		/// Reads slot 3964; on null, dui gets offset 105531 and length 6, so entry 3965 starts at
		/// 105537.
		/// </summary>
		public static string GetString3964()
		{
			return cache[3964] ?? dui(3964, 105531, 6);
		}

		public static string GetString3965()
		{
			return cache[3965] ?? dui(3965, 105537, 12);
		}

		public static string GetString3966()
		{
			return cache[3966] ?? dui(3966, 105549, 15);
		}

		public static string GetString3967()
		{
			return cache[3967] ?? dui(3967, 105564, 9);
		}

		public static string GetString3968()
		{
			return cache[3968] ?? dui(3968, 105573, 9);
		}

		public static string GetString3969()
		{
			return cache[3969] ?? dui(3969, 105582, 29);
		}

		/// <summary>
		/// Offset 105611 is 105582 plus the 29 units of entry 3969; this entry runs 45 units to
		/// 105656.
		/// </summary>
		public static string GetString3970()
		{
			return cache[3970] ?? dui(3970, 105611, 45);
		}

		public static string GetString3971()
		{
			return cache[3971] ?? dui(3971, 105656, 56);
		}

		public static string GetString3972()
		{
			return cache[3972] ?? dui(3972, 105712, 8);
		}

		public static string GetString3973()
		{
			return cache[3973] ?? dui(3973, 105720, 38);
		}

		public static string GetString3974()
		{
			return cache[3974] ?? dui(3974, 105758, 19);
		}

		public static string GetString3975()
		{
			return cache[3975] ?? dui(3975, 105777, 12);
		}

		public static string GetString3976()
		{
			return cache[3976] ?? dui(3976, 105789, 8);
		}

		public static string GetString3977()
		{
			return cache[3977] ?? dui(3977, 105797, 9);
		}

		public static string GetString3978()
		{
			return cache[3978] ?? dui(3978, 105806, 37);
		}

		/// <summary>
		/// One of the shortest entries, 4 units at 105843 (105806 + 37), so entry 3980 starts at
		/// 105847.
		/// </summary>
		public static string GetString3979()
		{
			return cache[3979] ?? dui(3979, 105843, 4);
		}

		public static string GetString3980()
		{
			return cache[3980] ?? dui(3980, 105847, 12);
		}

		public static string GetString3981()
		{
			return cache[3981] ?? dui(3981, 105859, 13);
		}

		public static string GetString3982()
		{
			return cache[3982] ?? dui(3982, 105872, 21);
		}

		public static string GetString3983()
		{
			return cache[3983] ?? dui(3983, 105893, 12);
		}

		public static string GetString3984()
		{
			return cache[3984] ?? dui(3984, 105905, 10);
		}

		public static string GetString3985()
		{
			return cache[3985] ?? dui(3985, 105915, 12);
		}

		public static string GetString3986()
		{
			return cache[3986] ?? dui(3986, 105927, 15);
		}

		public static string GetString3987()
		{
			return cache[3987] ?? dui(3987, 105942, 11);
		}

		public static string GetString3988()
		{
			return cache[3988] ?? dui(3988, 105953, 11);
		}

		public static string GetString3989()
		{
			return cache[3989] ?? dui(3989, 105964, 21);
		}

		/// <summary>
		/// Starts at 105985, the end of entry 3989 (105964 + 21), and spans 7 units.
		/// </summary>
		public static string GetString3990()
		{
			return cache[3990] ?? dui(3990, 105985, 7);
		}

		public static string GetString3991()
		{
			return cache[3991] ?? dui(3991, 105992, 9);
		}

		public static string GetString3992()
		{
			return cache[3992] ?? dui(3992, 106001, 12);
		}

		public static string GetString3993()
		{
			return cache[3993] ?? dui(3993, 106013, 20);
		}

		public static string GetString3994()
		{
			return cache[3994] ?? dui(3994, 106033, 8);
		}

		public static string GetString3995()
		{
			return cache[3995] ?? dui(3995, 106041, 21);
		}

		public static string GetString3996()
		{
			return cache[3996] ?? dui(3996, 106062, 37);
		}

		public static string GetString3997()
		{
			return cache[3997] ?? dui(3997, 106099, 43);
		}

		public static string GetString3998()
		{
			return cache[3998] ?? dui(3998, 106142, 28);
		}

		public static string GetString3999()
		{
			return cache[3999] ?? dui(3999, 106170, 25);
		}

		/// <summary>
		/// Offset 106195 is 106170 plus entry 3999's 25 units; the 26 units here end at 106221.
		/// </summary>
		public static string GetString4000()
		{
			return cache[4000] ?? dui(4000, 106195, 26);
		}

		public static string GetString4001()
		{
			return cache[4001] ?? dui(4001, 106221, 51);
		}

		public static string GetString4002()
		{
			return cache[4002] ?? dui(4002, 106272, 36);
		}

		public static string GetString4003()
		{
			return cache[4003] ?? dui(4003, 106308, 7);
		}

		public static string GetString4004()
		{
			return cache[4004] ?? dui(4004, 106315, 9);
		}

		/// <summary>
		/// A 60-unit entry at 106324 (106315 + 9), ending at 106384, where entry 4006 begins.
		/// </summary>
		public static string GetString4005()
		{
			return cache[4005] ?? dui(4005, 106324, 60);
		}

		public static string GetString4006()
		{
			return cache[4006] ?? dui(4006, 106384, 43);
		}

		/// <summary>
		/// Spans 74 units from 106427 to 106501, the second longest after entry 3952 among indices
		/// 3941 onward.
		/// </summary>
		public static string GetString4007()
		{
			return cache[4007] ?? dui(4007, 106427, 74);
		}

		public static string GetString4008()
		{
			return cache[4008] ?? dui(4008, 106501, 16);
		}

		public static string GetString4009()
		{
			return cache[4009] ?? dui(4009, 106517, 11);
		}

		public static string GetString4010()
		{
			return cache[4010] ?? dui(4010, 106528, 9);
		}

		public static string GetString4011()
		{
			return cache[4011] ?? dui(4011, 106537, 9);
		}

		/// <summary>
		/// Offset 106546 follows entry 4011 (106537 + 9); the 64 units end at 106610.
		/// </summary>
		public static string GetString4012()
		{
			return cache[4012] ?? dui(4012, 106546, 64);
		}

		public static string GetString4013()
		{
			return cache[4013] ?? dui(4013, 106610, 8);
		}

		public static string GetString4014()
		{
			return cache[4014] ?? dui(4014, 106618, 41);
		}

		public static string GetString4015()
		{
			return cache[4015] ?? dui(4015, 106659, 16);
		}

		public static string GetString4016()
		{
			return cache[4016] ?? dui(4016, 106675, 18);
		}

		public static string GetString4017()
		{
			return cache[4017] ?? dui(4017, 106693, 23);
		}

		public static string GetString4018()
		{
			return cache[4018] ?? dui(4018, 106716, 31);
		}

		public static string GetString4019()
		{
			return cache[4019] ?? dui(4019, 106747, 8);
		}

		/// <summary>
		/// Starts at 106755 (106747 + 8) and runs 67 units, so entry 4021 begins at 106822.
		/// </summary>
		public static string GetString4020()
		{
			return cache[4020] ?? dui(4020, 106755, 67);
		}

		public static string GetString4021()
		{
			return cache[4021] ?? dui(4021, 106822, 13);
		}

		public static string GetString4022()
		{
			return cache[4022] ?? dui(4022, 106835, 19);
		}

		public static string GetString4023()
		{
			return cache[4023] ?? dui(4023, 106854, 51);
		}

		public static string GetString4024()
		{
			return cache[4024] ?? dui(4024, 106905, 27);
		}

		public static string GetString4025()
		{
			return cache[4025] ?? dui(4025, 106932, 10);
		}

		public static string GetString4026()
		{
			return cache[4026] ?? dui(4026, 106942, 31);
		}

		public static string GetString4027()
		{
			return cache[4027] ?? dui(4027, 106973, 51);
		}

		public static string GetString4028()
		{
			return cache[4028] ?? dui(4028, 107024, 27);
		}

		public static string GetString4029()
		{
			return cache[4029] ?? dui(4029, 107051, 23);
		}

		public static string GetString4030()
		{
			return cache[4030] ?? dui(4030, 107074, 53);
		}

		public static string GetString4031()
		{
			return cache[4031] ?? dui(4031, 107127, 48);
		}

		/// <summary>
		/// A 71-unit entry from 107175 to 107246; the next accessor's offset is that end value.
		/// </summary>
		public static string GetString4032()
		{
			return cache[4032] ?? dui(4032, 107175, 71);
		}

		public static string GetString4033()
		{
			return cache[4033] ?? dui(4033, 107246, 30);
		}

		public static string GetString4034()
		{
			return cache[4034] ?? dui(4034, 107276, 29);
		}

		/// <summary>
		/// Short entry of 6 units at 107305, which is 107276 plus entry 4034's 29 units.
		/// </summary>
		public static string GetString4035()
		{
			return cache[4035] ?? dui(4035, 107305, 6);
		}

		public static string GetString4036()
		{
			return cache[4036] ?? dui(4036, 107311, 8);
		}

		public static string GetString4037()
		{
			return cache[4037] ?? dui(4037, 107319, 9);
		}

		public static string GetString4038()
		{
			return cache[4038] ?? dui(4038, 107328, 56);
		}

		public static string GetString4039()
		{
			return cache[4039] ?? dui(4039, 107384, 42);
		}

		public static string GetString4040()
		{
			return cache[4040] ?? dui(4040, 107426, 29);
		}

		public static string GetString4041()
		{
			return cache[4041] ?? dui(4041, 107455, 19);
		}

		public static string GetString4042()
		{
			return cache[4042] ?? dui(4042, 107474, 46);
		}

		public static string GetString4043()
		{
			return cache[4043] ?? dui(4043, 107520, 24);
		}

		public static string GetString4044()
		{
			return cache[4044] ?? dui(4044, 107544, 25);
		}

		public static string GetString4045()
		{
			return cache[4045] ?? dui(4045, 107569, 39);
		}

		public static string GetString4046()
		{
			return cache[4046] ?? dui(4046, 107608, 50);
		}

		/// <summary>
		/// Offset 107658 (107608 + 50) with 54 units, ending at 107712 for entry 4048.
		/// </summary>
		public static string GetString4047()
		{
			return cache[4047] ?? dui(4047, 107658, 54);
		}

		public static string GetString4048()
		{
			return cache[4048] ?? dui(4048, 107712, 44);
		}

		public static string GetString4049()
		{
			return cache[4049] ?? dui(4049, 107756, 18);
		}

		public static string GetString4050()
		{
			return cache[4050] ?? dui(4050, 107774, 12);
		}

		public static string GetString4051()
		{
			return cache[4051] ?? dui(4051, 107786, 18);
		}

		public static string GetString4052()
		{
			return cache[4052] ?? dui(4052, 107804, 19);
		}

		public static string GetString4053()
		{
			return cache[4053] ?? dui(4053, 107823, 16);
		}

		public static string GetString4054()
		{
			return cache[4054] ?? dui(4054, 107839, 18);
		}

		public static string GetString4055()
		{
			return cache[4055] ?? dui(4055, 107857, 18);
		}

		public static string GetString4056()
		{
			return cache[4056] ?? dui(4056, 107875, 19);
		}

		public static string GetString4057()
		{
			return cache[4057] ?? dui(4057, 107894, 19);
		}

		/// <summary>
		/// Offset 107913 is 107894 plus 19; the 18 units here end at 107931.
		/// </summary>
		public static string GetString4058()
		{
			return cache[4058] ?? dui(4058, 107913, 18);
		}

		public static string GetString4059()
		{
			return cache[4059] ?? dui(4059, 107931, 15);
		}

		public static string GetString4060()
		{
			return cache[4060] ?? dui(4060, 107946, 23);
		}

		public static string GetString4061()
		{
			return cache[4061] ?? dui(4061, 107969, 29);
		}

		public static string GetString4062()
		{
			return cache[4062] ?? dui(4062, 107998, 18);
		}

		public static string GetString4063()
		{
			return cache[4063] ?? dui(4063, 108016, 16);
		}

		public static string GetString4064()
		{
			return cache[4064] ?? dui(4064, 108032, 16);
		}

		/// <summary>
		/// An 8-unit entry at 108048, the end of entry 4064 (108032 + 16).
		/// </summary>
		public static string GetString4065()
		{
			return cache[4065] ?? dui(4065, 108048, 8);
		}

		public static string GetString4066()
		{
			return cache[4066] ?? dui(4066, 108056, 10);
		}

		public static string GetString4067()
		{
			return cache[4067] ?? dui(4067, 108066, 11);
		}

		public static string GetString4068()
		{
			return cache[4068] ?? dui(4068, 108077, 16);
		}

		public static string GetString4069()
		{
			return cache[4069] ?? dui(4069, 108093, 21);
		}

		public static string GetString4070()
		{
			return cache[4070] ?? dui(4070, 108114, 18);
		}

		public static string GetString4071()
		{
			return cache[4071] ?? dui(4071, 108132, 24);
		}

		public static string GetString4072()
		{
			return cache[4072] ?? dui(4072, 108156, 9);
		}

		public static string GetString4073()
		{
			return cache[4073] ?? dui(4073, 108165, 8);
		}

		public static string GetString4074()
		{
			return cache[4074] ?? dui(4074, 108173, 7);
		}

		public static string GetString4075()
		{
			return cache[4075] ?? dui(4075, 108180, 9);
		}

		public static string GetString4076()
		{
			return cache[4076] ?? dui(4076, 108189, 7);
		}

		/// <summary>
		/// First of two adjacent 6-unit entries, at 108196 and 108202; together they end at 108208.
		/// </summary>
		public static string GetString4077()
		{
			return cache[4077] ?? dui(4077, 108196, 6);
		}

		public static string GetString4078()
		{
			return cache[4078] ?? dui(4078, 108202, 6);
		}

		public static string GetString4079()
		{
			return cache[4079] ?? dui(4079, 108208, 10);
		}

		/// <summary>
		/// Starts a run of three 13-unit entries at 108218, 108231 and 108244; the run ends at
		/// 108257.
		/// </summary>
		public static string GetString4080()
		{
			return cache[4080] ?? dui(4080, 108218, 13);
		}

		public static string GetString4081()
		{
			return cache[4081] ?? dui(4081, 108231, 13);
		}

		public static string GetString4082()
		{
			return cache[4082] ?? dui(4082, 108244, 13);
		}

		public static string GetString4083()
		{
			return cache[4083] ?? dui(4083, 108257, 20);
		}

		public static string GetString4084()
		{
			return cache[4084] ?? dui(4084, 108277, 23);
		}

		public static string GetString4085()
		{
			return cache[4085] ?? dui(4085, 108300, 15);
		}

		public static string GetString4086()
		{
			return cache[4086] ?? dui(4086, 108315, 12);
		}

		public static string GetString4087()
		{
			return cache[4087] ?? dui(4087, 108327, 16);
		}

		public static string GetString4088()
		{
			return cache[4088] ?? dui(4088, 108343, 18);
		}

		public static string GetString4089()
		{
			return cache[4089] ?? dui(4089, 108361, 16);
		}

		public static string GetString4090()
		{
			return cache[4090] ?? dui(4090, 108377, 18);
		}

		public static string GetString4091()
		{
			return cache[4091] ?? dui(4091, 108395, 18);
		}

		public static string GetString4092()
		{
			return cache[4092] ?? dui(4092, 108413, 16);
		}

		public static string GetString4093()
		{
			return cache[4093] ?? dui(4093, 108429, 10);
		}

		/// <summary>
		/// Starts a run of four 12-unit entries at 108439, 108451, 108463 and 108475, ending at
		/// 108487 for entry 4098.
		/// </summary>
		public static string GetString4094()
		{
			return cache[4094] ?? dui(4094, 108439, 12);
		}

		public static string GetString4095()
		{
			return cache[4095] ?? dui(4095, 108451, 12);
		}

		public static string GetString4096()
		{
			return cache[4096] ?? dui(4096, 108463, 12);
		}

		public static string GetString4097()
		{
			return cache[4097] ?? dui(4097, 108475, 12);
		}

		public static string GetString4098()
		{
			return cache[4098] ?? dui(4098, 108487, 16);
		}

		public static string GetString4099()
		{
			return cache[4099] ?? dui(4099, 108503, 15);
		}

		public static string GetString4100()
		{
			return cache[4100] ?? dui(4100, 108518, 11);
		}

		public static string GetString4101()
		{
			return cache[4101] ?? dui(4101, 108529, 15);
		}

		public static string GetString4102()
		{
			return cache[4102] ?? dui(4102, 108544, 27);
		}

		/// <summary>
		/// Offset 108571 is 108544 plus entry 4102's 27 units; this entry's 40 units end at 108611.
		/// </summary>
		public static string GetString4103()
		{
			return cache[4103] ?? dui(4103, 108571, 40);
		}

		public static string GetString4104()
		{
			return cache[4104] ?? dui(4104, 108611, 6);
		}

		public static string GetString4105()
		{
			return cache[4105] ?? dui(4105, 108617, 10);
		}

		public static string GetString4106()
		{
			return cache[4106] ?? dui(4106, 108627, 8);
		}

		public static string GetString4107()
		{
			return cache[4107] ?? dui(4107, 108635, 22);
		}

		public static string GetString4108()
		{
			return cache[4108] ?? dui(4108, 108657, 42);
		}

		public static string GetString4109()
		{
			return cache[4109] ?? dui(4109, 108699, 45);
		}

		/// <summary>
		/// A 2-unit entry at 108744, directly after entry 4109 (108699 + 45); entry 4111 starts at
		/// 108746.
		/// </summary>
		public static string GetString4110()
		{
			return cache[4110] ?? dui(4110, 108744, 2);
		}

		public static string GetString4111()
		{
			return cache[4111] ?? dui(4111, 108746, 14);
		}

		public static string GetString4112()
		{
			return cache[4112] ?? dui(4112, 108760, 17);
		}

		public static string GetString4113()
		{
			return cache[4113] ?? dui(4113, 108777, 12);
		}

		public static string GetString4114()
		{
			return cache[4114] ?? dui(4114, 108789, 39);
		}

		public static string GetString4115()
		{
			return cache[4115] ?? dui(4115, 108828, 44);
		}

		/// <summary>
		/// Another 2-unit entry, at 108872 (108828 + 44), so entry 4117 starts at 108874.
		/// </summary>
		public static string GetString4116()
		{
			return cache[4116] ?? dui(4116, 108872, 2);
		}

		public static string GetString4117()
		{
			return cache[4117] ?? dui(4117, 108874, 46);
		}

		public static string GetString4118()
		{
			return cache[4118] ?? dui(4118, 108920, 36);
		}

		public static string GetString4119()
		{
			return cache[4119] ?? dui(4119, 108956, 16);
		}

		public static string GetString4120()
		{
			return cache[4120] ?? dui(4120, 108972, 14);
		}

		public static string GetString4121()
		{
			return cache[4121] ?? dui(4121, 108986, 11);
		}

		public static string GetString4122()
		{
			return cache[4122] ?? dui(4122, 108997, 12);
		}

		public static string GetString4123()
		{
			return cache[4123] ?? dui(4123, 109009, 15);
		}

		public static string GetString4124()
		{
			return cache[4124] ?? dui(4124, 109024, 17);
		}

		public static string GetString4125()
		{
			return cache[4125] ?? dui(4125, 109041, 14);
		}

		public static string GetString4126()
		{
			return cache[4126] ?? dui(4126, 109055, 13);
		}

		public static string GetString4127()
		{
			return cache[4127] ?? dui(4127, 109068, 16);
		}

		/// <summary>
		/// Starts at 109084 (109068 + 16) and runs 7 units to 109091.
		/// </summary>
		public static string GetString4128()
		{
			return cache[4128] ?? dui(4128, 109084, 7);
		}

		public static string GetString4129()
		{
			return cache[4129] ?? dui(4129, 109091, 17);
		}

		public static string GetString4130()
		{
			return cache[4130] ?? dui(4130, 109108, 15);
		}

		public static string GetString4131()
		{
			return cache[4131] ?? dui(4131, 109123, 14);
		}

		public static string GetString4132()
		{
			return cache[4132] ?? dui(4132, 109137, 18);
		}

		public static string GetString4133()
		{
			return cache[4133] ?? dui(4133, 109155, 19);
		}

		public static string GetString4134()
		{
			return cache[4134] ?? dui(4134, 109174, 8);
		}

		public static string GetString4135()
		{
			return cache[4135] ?? dui(4135, 109182, 11);
		}

		public static string GetString4136()
		{
			return cache[4136] ?? dui(4136, 109193, 17);
		}

		public static string GetString4137()
		{
			return cache[4137] ?? dui(4137, 109210, 18);
		}

		public static string GetString4138()
		{
			return cache[4138] ?? dui(4138, 109228, 18);
		}

		/// <summary>
		/// Offset 109246 follows entry 4138 (109228 + 18); 25 units bring the chain to 109271.
		/// </summary>
		public static string GetString4139()
		{
			return cache[4139] ?? dui(4139, 109246, 25);
		}

		public static string GetString4140()
		{
			return cache[4140] ?? dui(4140, 109271, 10);
		}

		public static string GetString4141()
		{
			return cache[4141] ?? dui(4141, 109281, 19);
		}

		public static string GetString4142()
		{
			return cache[4142] ?? dui(4142, 109300, 15);
		}

		public static string GetString4143()
		{
			return cache[4143] ?? dui(4143, 109315, 12);
		}

		public static string GetString4144()
		{
			return cache[4144] ?? dui(4144, 109327, 16);
		}

		public static string GetString4145()
		{
			return cache[4145] ?? dui(4145, 109343, 7);
		}

		public static string GetString4146()
		{
			return cache[4146] ?? dui(4146, 109350, 17);
		}

		public static string GetString4147()
		{
			return cache[4147] ?? dui(4147, 109367, 15);
		}

		public static string GetString4148()
		{
			return cache[4148] ?? dui(4148, 109382, 26);
		}

		public static string GetString4149()
		{
			return cache[4149] ?? dui(4149, 109408, 15);
		}

		public static string GetString4150()
		{
			return cache[4150] ?? dui(4150, 109423, 21);
		}

		public static string GetString4151()
		{
			return cache[4151] ?? dui(4151, 109444, 14);
		}

		public static string GetString4152()
		{
			return cache[4152] ?? dui(4152, 109458, 16);
		}

		/// <summary>
		/// The only 3-unit entry, at 109474 (109458 + 16); entry 4154 begins at 109477.
		/// </summary>
		public static string GetString4153()
		{
			return cache[4153] ?? dui(4153, 109474, 3);
		}

		public static string GetString4154()
		{
			return cache[4154] ?? dui(4154, 109477, 10);
		}

		public static string GetString4155()
		{
			return cache[4155] ?? dui(4155, 109487, 8);
		}

		public static string GetString4156()
		{
			return cache[4156] ?? dui(4156, 109495, 40);
		}

		/// <summary>
		/// A 5-unit entry at 109535, which is 109495 plus entry 4156's 40 units.
		/// </summary>
		public static string GetString4157()
		{
			return cache[4157] ?? dui(4157, 109535, 5);
		}

		/// <summary>
		/// Last entry here: 4 units from 109540, ending the chain at 109544, 23164 units past the
		/// 86380 base of entry 3932.
		/// </summary>
		public static string GetString4158()
		{
			return cache[4158] ?? dui(4158, 109540, 4);
		}
	}
}
