namespace Localization
{
	/// <summary>
	/// The part of the string table this source holds besides StringTable.cs: the cache, dui and the
	/// accessors the callers use, each in the form they call it. The packed string data is not part
	/// of this source, so dui decodes nothing and every text it would give is empty.
	/// </summary>
	internal partial class StringTable
	{
		/// <summary>
		/// There is one slot per id, 0 through 5048, so an id of 5049 or more throws
		/// IndexOutOfRangeException. readonly fixes only the array reference, and its elements can
		/// still be written. A slot left null makes its accessor fall back to dui on every call.
		/// </summary>
		private static readonly string[] cache = new string[5049];

		/// <summary>
		/// Would decode entry id from count units of the packed data at offset; that data is absent,
		/// so it gives an empty string.
		/// </summary>
		private static string dui(int id, int offset, int count)
		{
			// None of the arguments are read, and every accessor passes 0 for both offset and
			// count. Nothing here stores the result into cache, so each later call for the same id
			// comes back here again.
			return string.Empty;
		}

		/// <summary>
		/// From here to zv, ids rise by one per accessor in ordinal order of the names, with
		/// uppercase sorting before lowercase. For example, BZ is 4190 and BackgroundFrameMode is
		/// 4191. Each id belongs to one accessor only, and two accessors on one id would read the
		/// same slot.
		/// </summary>
		public static string AddFilesFilterKey()
		{
			// Only a null slot reaches dui. A slot holding any string, empty included, is returned
			// as stored.
			return cache[4159] ?? dui(4159, 0, 0);
		}

		public static string AddFilesTitleKey()
		{
			return cache[4160] ?? dui(4160, 0, 0);
		}

		public static string AddProgressKey()
		{
			return cache[4161] ?? dui(4161, 0, 0);
		}

		public static string AlignCenter()
		{
			return cache[4162] ?? dui(4162, 0, 0);
		}

		public static string AlignCenterLabelKey()
		{
			return cache[4163] ?? dui(4163, 0, 0);
		}

		public static string AlignEnd()
		{
			return cache[4164] ?? dui(4164, 0, 0);
		}

		public static string AlignEndLabelKey()
		{
			return cache[4165] ?? dui(4165, 0, 0);
		}

		public static string AlignStart()
		{
			return cache[4166] ?? dui(4166, 0, 0);
		}

		public static string AlignStartLabelKey()
		{
			return cache[4167] ?? dui(4167, 0, 0);
		}

		public static string AltDataFolderName()
		{
			return cache[4168] ?? dui(4168, 0, 0);
		}

		public static string AltDataFolderPrefix1()
		{
			return cache[4169] ?? dui(4169, 0, 0);
		}

		public static string AltDataFolderPrefix2()
		{
			return cache[4170] ?? dui(4170, 0, 0);
		}

		public static string ApplyKey()
		{
			return cache[4171] ?? dui(4171, 0, 0);
		}

		public static string ApplyingEmbeddedProjectLog()
		{
			return cache[4172] ?? dui(4172, 0, 0);
		}

		/// <summary>
		/// This is an expression-bodied property read without parentheses, while its neighbours are
		/// methods. Changing either form changes every call site. The body runs on each read, and
		/// the property keeps no value of its own.
		/// </summary>
		public static string ArtboardPresetName => cache[4173] ?? dui(4173, 0, 0);

		public static string AutoSizeMode()
		{
			return cache[4174] ?? dui(4174, 0, 0);
		}

		public static string AutoUploadFailedLog()
		{
			return cache[4175] ?? dui(4175, 0, 0);
		}

		public static string AutoUploadFailedMessage()
		{
			return cache[4176] ?? dui(4176, 0, 0);
		}

		public static string AutoUploadStartedLog()
		{
			return cache[4177] ?? dui(4177, 0, 0);
		}

		/// <summary>
		/// Names here that differ only in case are separate entries: BO is 4179, Bo is 4195 and bO
		/// is 4953. Renaming one to another's casing makes the names collide, and callers in a
		/// case-insensitive language could not tell them apart.
		/// </summary>
		public static string B()
		{
			return cache[4178] ?? dui(4178, 0, 0);
		}

		public static string BO()
		{
			return cache[4179] ?? dui(4179, 0, 0);
		}

		public static string BP()
		{
			return cache[4180] ?? dui(4180, 0, 0);
		}

		public static string BQ()
		{
			return cache[4181] ?? dui(4181, 0, 0);
		}

		public static string BR()
		{
			return cache[4182] ?? dui(4182, 0, 0);
		}

		public static string BS()
		{
			return cache[4183] ?? dui(4183, 0, 0);
		}

		public static string BT()
		{
			return cache[4184] ?? dui(4184, 0, 0);
		}

		public static string BU()
		{
			return cache[4185] ?? dui(4185, 0, 0);
		}

		public static string BV()
		{
			return cache[4186] ?? dui(4186, 0, 0);
		}

		public static string BW()
		{
			return cache[4187] ?? dui(4187, 0, 0);
		}

		public static string BX()
		{
			return cache[4188] ?? dui(4188, 0, 0);
		}

		public static string BY()
		{
			return cache[4189] ?? dui(4189, 0, 0);
		}

		public static string BZ()
		{
			return cache[4190] ?? dui(4190, 0, 0);
		}

		public static string BackgroundFrameMode()
		{
			return cache[4191] ?? dui(4191, 0, 0);
		}

		public static string BackgroundMarker()
		{
			return cache[4192] ?? dui(4192, 0, 0);
		}

		public static string BackgroundText()
		{
			return cache[4193] ?? dui(4193, 0, 0);
		}

		public static string BarHeightCaptionKey()
		{
			return cache[4194] ?? dui(4194, 0, 0);
		}

		public static string Bo()
		{
			return cache[4195] ?? dui(4195, 0, 0);
		}

		public static string BorderColorCaptionKey()
		{
			return cache[4196] ?? dui(4196, 0, 0);
		}

		public static string BorderThicknessCaptionKey()
		{
			return cache[4197] ?? dui(4197, 0, 0);
		}

		public static string Bp()
		{
			return cache[4198] ?? dui(4198, 0, 0);
		}

		public static string Bq()
		{
			return cache[4199] ?? dui(4199, 0, 0);
		}

		public static string Br()
		{
			return cache[4200] ?? dui(4200, 0, 0);
		}

		public static string BrowseKey()
		{
			return cache[4201] ?? dui(4201, 0, 0);
		}

		public static string Bs()
		{
			return cache[4202] ?? dui(4202, 0, 0);
		}

		public static string Bt()
		{
			return cache[4203] ?? dui(4203, 0, 0);
		}

		public static string Bu()
		{
			return cache[4204] ?? dui(4204, 0, 0);
		}

		/// <summary>
		/// This is a property like ArtboardPresetName, so it is read without parentheses.
		/// </summary>
		public static string Button => cache[4205] ?? dui(4205, 0, 0);

		public static string Bv()
		{
			return cache[4206] ?? dui(4206, 0, 0);
		}

		public static string Bw()
		{
			return cache[4207] ?? dui(4207, 0, 0);
		}

		public static string Bx()
		{
			return cache[4208] ?? dui(4208, 0, 0);
		}

		public static string By()
		{
			return cache[4209] ?? dui(4209, 0, 0);
		}

		public static string Bz()
		{
			return cache[4210] ?? dui(4210, 0, 0);
		}

		public static string CA()
		{
			return cache[4211] ?? dui(4211, 0, 0);
		}

		public static string CB()
		{
			return cache[4212] ?? dui(4212, 0, 0);
		}

		public static string CC()
		{
			return cache[4213] ?? dui(4213, 0, 0);
		}

		public static string CJ()
		{
			return cache[4214] ?? dui(4214, 0, 0);
		}

		public static string CK()
		{
			return cache[4215] ?? dui(4215, 0, 0);
		}

		public static string CL()
		{
			return cache[4216] ?? dui(4216, 0, 0);
		}

		public static string CN()
		{
			return cache[4217] ?? dui(4217, 0, 0);
		}

		public static string CO()
		{
			return cache[4218] ?? dui(4218, 0, 0);
		}

		/// <summary>
		/// CX at 4219 and Cx at 4240 are separate entries that differ only in case.
		/// </summary>
		public static string CX()
		{
			return cache[4219] ?? dui(4219, 0, 0);
		}

		public static string Ca()
		{
			return cache[4220] ?? dui(4220, 0, 0);
		}

		public static string Cb()
		{
			return cache[4221] ?? dui(4221, 0, 0);
		}

		public static string Ci()
		{
			return cache[4222] ?? dui(4222, 0, 0);
		}

		public static string Cj()
		{
			return cache[4223] ?? dui(4223, 0, 0);
		}

		public static string Ck()
		{
			return cache[4224] ?? dui(4224, 0, 0);
		}

		public static string Cl()
		{
			return cache[4225] ?? dui(4225, 0, 0);
		}

		public static string Cm()
		{
			return cache[4226] ?? dui(4226, 0, 0);
		}

		public static string Cn()
		{
			return cache[4227] ?? dui(4227, 0, 0);
		}

		/// <summary>
		/// CollapseServer1 to CollapseServer3 are 4228 to 4230. The digits follow numeric order
		/// only while they stay single digits; TypeCode below shows where that stops.
		/// </summary>
		public static string CollapseServer1()
		{
			return cache[4228] ?? dui(4228, 0, 0);
		}

		public static string CollapseServer2()
		{
			return cache[4229] ?? dui(4229, 0, 0);
		}

		public static string CollapseServer3()
		{
			return cache[4230] ?? dui(4230, 0, 0);
		}

		public static string ColorModeCaptionKey()
		{
			return cache[4231] ?? dui(4231, 0, 0);
		}

		public static string ColorModeGradient()
		{
			return cache[4232] ?? dui(4232, 0, 0);
		}

		public static string ColorModeGradientLabelKey()
		{
			return cache[4233] ?? dui(4233, 0, 0);
		}

		public static string ColorModeSolid()
		{
			return cache[4234] ?? dui(4234, 0, 0);
		}

		public static string ColorModeSolidLabelKey()
		{
			return cache[4235] ?? dui(4235, 0, 0);
		}

		public static string CompletedTextCaptionKey()
		{
			return cache[4236] ?? dui(4236, 0, 0);
		}

		public static string ConfigFileName()
		{
			return cache[4237] ?? dui(4237, 0, 0);
		}

		public static string CornerRadiusCaptionKey()
		{
			return cache[4238] ?? dui(4238, 0, 0);
		}

		public static string CustomSizeMode()
		{
			return cache[4239] ?? dui(4239, 0, 0);
		}

		public static string Cx()
		{
			return cache[4240] ?? dui(4240, 0, 0);
		}

		public static string DataFolderName()
		{
			return cache[4241] ?? dui(4241, 0, 0);
		}

		public static string DataFolderPrefix2()
		{
			return cache[4242] ?? dui(4242, 0, 0);
		}

		public static string DataFolderPrefix3()
		{
			return cache[4243] ?? dui(4243, 0, 0);
		}

		public static string DefaultArtboardUnit()
		{
			return cache[4244] ?? dui(4244, 0, 0);
		}

		public static string DefaultBackgroundColor()
		{
			return cache[4245] ?? dui(4245, 0, 0);
		}

		public static string DefaultBorderColor()
		{
			return cache[4246] ?? dui(4246, 0, 0);
		}

		public static string DefaultBorderStyle()
		{
			return cache[4247] ?? dui(4247, 0, 0);
		}

		public static string DefaultCanvasUnit()
		{
			return cache[4248] ?? dui(4248, 0, 0);
		}

		public static string DefaultCompletedTextKey()
		{
			return cache[4249] ?? dui(4249, 0, 0);
		}

		public static string DefaultElementBackground()
		{
			return cache[4250] ?? dui(4250, 0, 0);
		}

		public static string DefaultElementForeground()
		{
			return cache[4251] ?? dui(4251, 0, 0);
		}

		public static string DefaultFillColor()
		{
			return cache[4252] ?? dui(4252, 0, 0);
		}

		public static string DefaultFillStyle()
		{
			return cache[4253] ?? dui(4253, 0, 0);
		}

		public static string DefaultFontFamily()
		{
			return cache[4254] ?? dui(4254, 0, 0);
		}

		public static string DefaultForegroundColor()
		{
			return cache[4255] ?? dui(4255, 0, 0);
		}

		public static string DefaultFtpName()
		{
			return cache[4256] ?? dui(4256, 0, 0);
		}

		/// <summary>
		/// Both accessors follow the same null-slot fallback as every other accessor here.
		/// </summary>
		public static string DefaultManifestEncryptionIv()
		{
			return cache[4257] ?? dui(4257, 0, 0);
		}

		public static string DefaultManifestEncryptionKey()
		{
			return cache[4258] ?? dui(4258, 0, 0);
		}

		public static string DefaultPresetName => cache[4259] ?? dui(4259, 0, 0);

		public static string DefaultProjectFileName()
		{
			return cache[4260] ?? dui(4260, 0, 0);
		}

		public static string DefaultSecondaryFillColor()
		{
			return cache[4261] ?? dui(4261, 0, 0);
		}

		public static string DefaultSecondaryKindFillColor()
		{
			return cache[4262] ?? dui(4262, 0, 0);
		}

		public static string DefaultServerName()
		{
			return cache[4263] ?? dui(4263, 0, 0);
		}

		public static string DefaultTextColor()
		{
			return cache[4264] ?? dui(4264, 0, 0);
		}

		public static string DefaultTrackColor()
		{
			return cache[4265] ?? dui(4265, 0, 0);
		}

		public static string DefaultUpdateFlowMode()
		{
			return cache[4266] ?? dui(4266, 0, 0);
		}

		public static string DefaultUpdateTextKey()
		{
			return cache[4267] ?? dui(4267, 0, 0);
		}

		public static string DefaultWebRootPath()
		{
			return cache[4268] ?? dui(4268, 0, 0);
		}

		public static string DeleteServer1()
		{
			return cache[4269] ?? dui(4269, 0, 0);
		}

		public static string DeleteServer2()
		{
			return cache[4270] ?? dui(4270, 0, 0);
		}

		public static string DeleteServer3()
		{
			return cache[4271] ?? dui(4271, 0, 0);
		}

		public static string DeselectBackgroundText()
		{
			return cache[4272] ?? dui(4272, 0, 0);
		}

		public static string DownloadMenu()
		{
			return cache[4273] ?? dui(4273, 0, 0);
		}

		public static string EW()
		{
			return cache[4274] ?? dui(4274, 0, 0);
		}

		public static string EX()
		{
			return cache[4275] ?? dui(4275, 0, 0);
		}

		public static string EditServerName()
		{
			return cache[4276] ?? dui(4276, 0, 0);
		}

		public static string EditableControlGeometry => cache[4277] ?? dui(4277, 0, 0);

		public static string EffectCaptionKey()
		{
			return cache[4278] ?? dui(4278, 0, 0);
		}

		public static string EffectColorCaptionKey()
		{
			return cache[4279] ?? dui(4279, 0, 0);
		}

		public static string EffectDefault()
		{
			return cache[4280] ?? dui(4280, 0, 0);
		}

		public static string EffectDefaultLabelKey()
		{
			return cache[4281] ?? dui(4281, 0, 0);
		}

		public static string EffectOption1()
		{
			return cache[4282] ?? dui(4282, 0, 0);
		}

		public static string EffectOption1LabelKey()
		{
			return cache[4283] ?? dui(4283, 0, 0);
		}

		public static string EffectOption2()
		{
			return cache[4284] ?? dui(4284, 0, 0);
		}

		public static string EffectOption2LabelKey()
		{
			return cache[4285] ?? dui(4285, 0, 0);
		}

		public static string EffectOption3()
		{
			return cache[4286] ?? dui(4286, 0, 0);
		}

		public static string EffectOption3LabelKey()
		{
			return cache[4287] ?? dui(4287, 0, 0);
		}

		public static string EffectOption4()
		{
			return cache[4288] ?? dui(4288, 0, 0);
		}

		public static string EffectOption4LabelKey()
		{
			return cache[4289] ?? dui(4289, 0, 0);
		}

		public static string EmbeddedPayloadMarker()
		{
			return cache[4290] ?? dui(4290, 0, 0);
		}

		public static string EmbeddedProjectReadyLog()
		{
			return cache[4291] ?? dui(4291, 0, 0);
		}

		public static string EmbeddedUpdateConfigLog()
		{
			return cache[4292] ?? dui(4292, 0, 0);
		}

		/// <summary>
		/// En is 4293 and en is 4992, two entries whose names differ only in case.
		/// </summary>
		public static string En()
		{
			return cache[4293] ?? dui(4293, 0, 0);
		}

		public static string Et()
		{
			return cache[4294] ?? dui(4294, 0, 0);
		}

		public static string ExportCanceledLog()
		{
			return cache[4295] ?? dui(4295, 0, 0);
		}

		public static string ExportFailedLog()
		{
			return cache[4296] ?? dui(4296, 0, 0);
		}

		public static string ExportFolderSelectedLog()
		{
			return cache[4297] ?? dui(4297, 0, 0);
		}

		public static string ExportFolderTitle()
		{
			return cache[4298] ?? dui(4298, 0, 0);
		}

		public static string ExportResultLog()
		{
			return cache[4299] ?? dui(4299, 0, 0);
		}

		public static string ExportStartedLog()
		{
			return cache[4300] ?? dui(4300, 0, 0);
		}

		public static string Ey()
		{
			return cache[4301] ?? dui(4301, 0, 0);
		}

		public static string Ez()
		{
			return cache[4302] ?? dui(4302, 0, 0);
		}

		public static string FK()
		{
			return cache[4303] ?? dui(4303, 0, 0);
		}

		public static string FM()
		{
			return cache[4304] ?? dui(4304, 0, 0);
		}

		public static string FN()
		{
			return cache[4305] ?? dui(4305, 0, 0);
		}

		/// <summary>
		/// FO at 4306 and Fm at 4326 show the same case rule: all uppercase pairs come before every
		/// name with a lowercase second letter.
		/// </summary>
		public static string FO()
		{
			return cache[4306] ?? dui(4306, 0, 0);
		}

		public static string FS()
		{
			return cache[4307] ?? dui(4307, 0, 0);
		}

		public static string FT()
		{
			return cache[4308] ?? dui(4308, 0, 0);
		}

		public static string FU()
		{
			return cache[4309] ?? dui(4309, 0, 0);
		}

		public static string FV()
		{
			return cache[4310] ?? dui(4310, 0, 0);
		}

		public static string FW()
		{
			return cache[4311] ?? dui(4311, 0, 0);
		}

		public static string FX()
		{
			return cache[4312] ?? dui(4312, 0, 0);
		}

		public static string FY()
		{
			return cache[4313] ?? dui(4313, 0, 0);
		}

		public static string FZ()
		{
			return cache[4314] ?? dui(4314, 0, 0);
		}

		public static string Fe()
		{
			return cache[4315] ?? dui(4315, 0, 0);
		}

		public static string FileListHiddenTitleKey()
		{
			return cache[4316] ?? dui(4316, 0, 0);
		}

		public static string FileListTitleKey()
		{
			return cache[4317] ?? dui(4317, 0, 0);
		}

		public static string FileProjectReadyLog()
		{
			return cache[4318] ?? dui(4318, 0, 0);
		}

		public static string FileUpdateConfigLog()
		{
			return cache[4319] ?? dui(4319, 0, 0);
		}

		public static string FilesSuffix()
		{
			return cache[4320] ?? dui(4320, 0, 0);
		}

		public static string FillColorCaptionKey()
		{
			return cache[4321] ?? dui(4321, 0, 0);
		}

		public static string FillImageCaptionKey()
		{
			return cache[4322] ?? dui(4322, 0, 0);
		}

		public static string FirstVersion()
		{
			return cache[4323] ?? dui(4323, 0, 0);
		}

		public static string FixedSizeMode()
		{
			return cache[4324] ?? dui(4324, 0, 0);
		}

		public static string Fl()
		{
			return cache[4325] ?? dui(4325, 0, 0);
		}

		public static string Fm()
		{
			return cache[4326] ?? dui(4326, 0, 0);
		}

		public static string Fn()
		{
			return cache[4327] ?? dui(4327, 0, 0);
		}

		public static string FontCaptionKey()
		{
			return cache[4328] ?? dui(4328, 0, 0);
		}

		public static string FontSizeCaptionKey()
		{
			return cache[4329] ?? dui(4329, 0, 0);
		}

		public static string Fr()
		{
			return cache[4330] ?? dui(4330, 0, 0);
		}

		public static string Fs()
		{
			return cache[4331] ?? dui(4331, 0, 0);
		}

		public static string Ft()
		{
			return cache[4332] ?? dui(4332, 0, 0);
		}

		public static string FtpHost()
		{
			return cache[4333] ?? dui(4333, 0, 0);
		}

		public static string FtpHostHint1()
		{
			return cache[4334] ?? dui(4334, 0, 0);
		}

		public static string FtpHostHint2()
		{
			return cache[4335] ?? dui(4335, 0, 0);
		}

		public static string FtpHostHint3()
		{
			return cache[4336] ?? dui(4336, 0, 0);
		}

		public static string FtpNameSeparator()
		{
			return cache[4337] ?? dui(4337, 0, 0);
		}

		public static string FtpProfileNamePrefix()
		{
			return cache[4338] ?? dui(4338, 0, 0);
		}

		public static string Fu()
		{
			return cache[4339] ?? dui(4339, 0, 0);
		}

		public static string Fv()
		{
			return cache[4340] ?? dui(4340, 0, 0);
		}

		public static string Fw()
		{
			return cache[4341] ?? dui(4341, 0, 0);
		}

		public static string Fx()
		{
			return cache[4342] ?? dui(4342, 0, 0);
		}

		public static string Fy()
		{
			return cache[4343] ?? dui(4343, 0, 0);
		}

		public static string Fz()
		{
			return cache[4344] ?? dui(4344, 0, 0);
		}

		public static string GD()
		{
			return cache[4345] ?? dui(4345, 0, 0);
		}

		public static string GK()
		{
			return cache[4346] ?? dui(4346, 0, 0);
		}

		/// <summary>
		/// GL is 4347 and Gl is 4351, separate entries.
		/// </summary>
		public static string GL()
		{
			return cache[4347] ?? dui(4347, 0, 0);
		}

		public static string GZ()
		{
			return cache[4348] ?? dui(4348, 0, 0);
		}

		public static string GameExePathLabel()
		{
			return cache[4349] ?? dui(4349, 0, 0);
		}

		/// <summary>
		/// Each GetString accessor carries its id in its name, and all of these ids are below 4159.
		/// They are listed in string order, so 1159 comes before 134. A rename has to keep the
		/// suffix and the index the same.
		/// </summary>
		public static string GetString1159()
		{
			return cache[1159] ?? dui(1159, 0, 0);
		}

		public static string GetString134()
		{
			return cache[134] ?? dui(134, 0, 0);
		}

		public static string GetString24()
		{
			return cache[24] ?? dui(24, 0, 0);
		}

		public static string GetString3010()
		{
			return cache[3010] ?? dui(3010, 0, 0);
		}

		public static string GetString3072()
		{
			return cache[3072] ?? dui(3072, 0, 0);
		}

		public static string GetString3358()
		{
			return cache[3358] ?? dui(3358, 0, 0);
		}

		public static string GetString3538()
		{
			return cache[3538] ?? dui(3538, 0, 0);
		}

		public static string GetString3675()
		{
			return cache[3675] ?? dui(3675, 0, 0);
		}

		public static string GetString3676()
		{
			return cache[3676] ?? dui(3676, 0, 0);
		}

		public static string GetString3677()
		{
			return cache[3677] ?? dui(3677, 0, 0);
		}

		public static string GetString3679()
		{
			return cache[3679] ?? dui(3679, 0, 0);
		}

		public static string GetString3681()
		{
			return cache[3681] ?? dui(3681, 0, 0);
		}

		public static string GetString3682()
		{
			return cache[3682] ?? dui(3682, 0, 0);
		}

		public static string GetString3683()
		{
			return cache[3683] ?? dui(3683, 0, 0);
		}

		public static string GetString3684()
		{
			return cache[3684] ?? dui(3684, 0, 0);
		}

		public static string GetString3686()
		{
			return cache[3686] ?? dui(3686, 0, 0);
		}

		public static string GetString3690()
		{
			return cache[3690] ?? dui(3690, 0, 0);
		}

		public static string GetString3691()
		{
			return cache[3691] ?? dui(3691, 0, 0);
		}

		public static string GetString3693()
		{
			return cache[3693] ?? dui(3693, 0, 0);
		}

		public static string GetString3694()
		{
			return cache[3694] ?? dui(3694, 0, 0);
		}

		public static string GetString3695()
		{
			return cache[3695] ?? dui(3695, 0, 0);
		}

		public static string GetString3696()
		{
			return cache[3696] ?? dui(3696, 0, 0);
		}

		public static string GetString3697()
		{
			return cache[3697] ?? dui(3697, 0, 0);
		}

		public static string GetString3698()
		{
			return cache[3698] ?? dui(3698, 0, 0);
		}

		public static string GetString3700()
		{
			return cache[3700] ?? dui(3700, 0, 0);
		}

		public static string GetString3703()
		{
			return cache[3703] ?? dui(3703, 0, 0);
		}

		public static string GetString3704()
		{
			return cache[3704] ?? dui(3704, 0, 0);
		}

		public static string GetString3743()
		{
			return cache[3743] ?? dui(3743, 0, 0);
		}

		public static string GetString3744()
		{
			return cache[3744] ?? dui(3744, 0, 0);
		}

		public static string GetString3745()
		{
			return cache[3745] ?? dui(3745, 0, 0);
		}

		public static string GetString3746()
		{
			return cache[3746] ?? dui(3746, 0, 0);
		}

		public static string GetString3747()
		{
			return cache[3747] ?? dui(3747, 0, 0);
		}

		public static string GetString3748()
		{
			return cache[3748] ?? dui(3748, 0, 0);
		}

		public static string GetString3749()
		{
			return cache[3749] ?? dui(3749, 0, 0);
		}

		public static string GetString3750()
		{
			return cache[3750] ?? dui(3750, 0, 0);
		}

		public static string GetString3751()
		{
			return cache[3751] ?? dui(3751, 0, 0);
		}

		public static string GetString3752()
		{
			return cache[3752] ?? dui(3752, 0, 0);
		}

		public static string GetString3753()
		{
			return cache[3753] ?? dui(3753, 0, 0);
		}

		public static string GetString3754()
		{
			return cache[3754] ?? dui(3754, 0, 0);
		}

		public static string GetString3755()
		{
			return cache[3755] ?? dui(3755, 0, 0);
		}

		public static string GetString3756()
		{
			return cache[3756] ?? dui(3756, 0, 0);
		}

		public static string GetString635()
		{
			return cache[635] ?? dui(635, 0, 0);
		}

		public static string GetString743()
		{
			return cache[743] ?? dui(743, 0, 0);
		}

		public static string GetString746()
		{
			return cache[746] ?? dui(746, 0, 0);
		}

		/// <summary>
		/// Gf resumes the run at 4350, right after GameExePathLabel at 4349. The GetString
		/// accessors listed between them take no ids from the run.
		/// </summary>
		public static string Gf()
		{
			return cache[4350] ?? dui(4350, 0, 0);
		}

		public static string Gl()
		{
			return cache[4351] ?? dui(4351, 0, 0);
		}

		public static string Gz()
		{
			return cache[4352] ?? dui(4352, 0, 0);
		}

		public static string HA()
		{
			return cache[4353] ?? dui(4353, 0, 0);
		}

		public static string HF()
		{
			return cache[4354] ?? dui(4354, 0, 0);
		}

		/// <summary>
		/// HH is 4355 and Hh is 4365, separate entries.
		/// </summary>
		public static string HH()
		{
			return cache[4355] ?? dui(4355, 0, 0);
		}

		public static string HJ()
		{
			return cache[4356] ?? dui(4356, 0, 0);
		}

		public static string HM()
		{
			return cache[4357] ?? dui(4357, 0, 0);
		}

		public static string HO()
		{
			return cache[4358] ?? dui(4358, 0, 0);
		}

		public static string HV()
		{
			return cache[4359] ?? dui(4359, 0, 0);
		}

		public static string HX()
		{
			return cache[4360] ?? dui(4360, 0, 0);
		}

		public static string Hb()
		{
			return cache[4361] ?? dui(4361, 0, 0);
		}

		public static string Hd()
		{
			return cache[4362] ?? dui(4362, 0, 0);
		}

		public static string HeightCaptionKey()
		{
			return cache[4363] ?? dui(4363, 0, 0);
		}

		public static string Hf()
		{
			return cache[4364] ?? dui(4364, 0, 0);
		}

		public static string Hh()
		{
			return cache[4365] ?? dui(4365, 0, 0);
		}

		public static string Hi()
		{
			return cache[4366] ?? dui(4366, 0, 0);
		}

		public static string HideLayerTooltip()
		{
			return cache[4367] ?? dui(4367, 0, 0);
		}

		public static string Hk()
		{
			return cache[4368] ?? dui(4368, 0, 0);
		}

		public static string Hl()
		{
			return cache[4369] ?? dui(4369, 0, 0);
		}

		public static string Hn()
		{
			return cache[4370] ?? dui(4370, 0, 0);
		}

		public static string Host()
		{
			return cache[4371] ?? dui(4371, 0, 0);
		}

		public static string HostingFtpHosting()
		{
			return cache[4372] ?? dui(4372, 0, 0);
		}

		public static string HostingNameHint1()
		{
			return cache[4373] ?? dui(4373, 0, 0);
		}

		public static string HostingNameHint2()
		{
			return cache[4374] ?? dui(4374, 0, 0);
		}

		public static string HostingNameHint3()
		{
			return cache[4375] ?? dui(4375, 0, 0);
		}

		public static string HoverState()
		{
			return cache[4376] ?? dui(4376, 0, 0);
		}

		public static string Hz()
		{
			return cache[4377] ?? dui(4377, 0, 0);
		}

		public static string IF()
		{
			return cache[4378] ?? dui(4378, 0, 0);
		}

		public static string IK()
		{
			return cache[4379] ?? dui(4379, 0, 0);
		}

		public static string Ij()
		{
			return cache[4380] ?? dui(4380, 0, 0);
		}

		public static string Ik()
		{
			return cache[4381] ?? dui(4381, 0, 0);
		}

		public static string Image => cache[4382] ?? dui(4382, 0, 0);

		public static string ImageFileFilter()
		{
			return cache[4383] ?? dui(4383, 0, 0);
		}

		public static string ImageMarker()
		{
			return cache[4384] ?? dui(4384, 0, 0);
		}

		public static string InputTextKey()
		{
			return cache[4385] ?? dui(4385, 0, 0);
		}

		public static string InputTextLinePrefix()
		{
			return cache[4386] ?? dui(4386, 0, 0);
		}

		public static string Iq()
		{
			return cache[4387] ?? dui(4387, 0, 0);
		}

		public static string Ir()
		{
			return cache[4388] ?? dui(4388, 0, 0);
		}

		public static string JG()
		{
			return cache[4389] ?? dui(4389, 0, 0);
		}

		public static string JI()
		{
			return cache[4390] ?? dui(4390, 0, 0);
		}

		public static string Je()
		{
			return cache[4391] ?? dui(4391, 0, 0);
		}

		public static string Jf()
		{
			return cache[4392] ?? dui(4392, 0, 0);
		}

		public static string Jh()
		{
			return cache[4393] ?? dui(4393, 0, 0);
		}

		public static string Jj()
		{
			return cache[4394] ?? dui(4394, 0, 0);
		}

		public static string Jk()
		{
			return cache[4395] ?? dui(4395, 0, 0);
		}

		public static string KindCaptionKey()
		{
			return cache[4396] ?? dui(4396, 0, 0);
		}

		public static string KindPrimary()
		{
			return cache[4397] ?? dui(4397, 0, 0);
		}

		public static string KindPrimaryLabelKey()
		{
			return cache[4398] ?? dui(4398, 0, 0);
		}

		public static string KindSecondary()
		{
			return cache[4399] ?? dui(4399, 0, 0);
		}

		public static string KindSecondaryLabelKey()
		{
			return cache[4400] ?? dui(4400, 0, 0);
		}

		public static string LO()
		{
			return cache[4401] ?? dui(4401, 0, 0);
		}

		public static string LQ()
		{
			return cache[4402] ?? dui(4402, 0, 0);
		}

		public static string LS()
		{
			return cache[4403] ?? dui(4403, 0, 0);
		}

		public static string LV()
		{
			return cache[4404] ?? dui(4404, 0, 0);
		}

		public static string LanguageKey()
		{
			return cache[4405] ?? dui(4405, 0, 0);
		}

		public static string LanguageLinePrefix()
		{
			return cache[4406] ?? dui(4406, 0, 0);
		}

		public static string LanguageMode()
		{
			return cache[4407] ?? dui(4407, 0, 0);
		}

		public static string LauncherUploadPathLabel()
		{
			return cache[4408] ?? dui(4408, 0, 0);
		}

		public static string LayersTitle()
		{
			return cache[4409] ?? dui(4409, 0, 0);
		}

		public static string Ld()
		{
			return cache[4410] ?? dui(4410, 0, 0);
		}

		public static string LeftCaptionKey()
		{
			return cache[4411] ?? dui(4411, 0, 0);
		}

		public static string Lh()
		{
			return cache[4412] ?? dui(4412, 0, 0);
		}

		public static string LineSeparator()
		{
			return cache[4413] ?? dui(4413, 0, 0);
		}

		public static string LoadingProjectFromLog()
		{
			return cache[4414] ?? dui(4414, 0, 0);
		}

		public static string LockLayerTooltip()
		{
			return cache[4415] ?? dui(4415, 0, 0);
		}

		public static string LockedResolution()
		{
			return cache[4416] ?? dui(4416, 0, 0);
		}

		/// <summary>
		/// This family mixes forms: LogCreatingWindow, LogLanguageLabel, LogLineEnd and the window
		/// log texts are properties, while LogFileLabel and LogPathLabel are methods. Each call
		/// must match its member.
		/// </summary>
		public static string LogCreatingWindow => cache[4417] ?? dui(4417, 0, 0);

		public static string LogFileLabel()
		{
			return cache[4418] ?? dui(4418, 0, 0);
		}

		public static string LogLanguageLabel => cache[4419] ?? dui(4419, 0, 0);

		public static string LogLineEnd => cache[4420] ?? dui(4420, 0, 0);

		public static string LogPathLabel()
		{
			return cache[4421] ?? dui(4421, 0, 0);
		}

		public static string LogWindowCreateFailed => cache[4422] ?? dui(4422, 0, 0);

		public static string LogWindowCreated => cache[4423] ?? dui(4423, 0, 0);

		public static string Logo => cache[4424] ?? dui(4424, 0, 0);

		public static string Lt()
		{
			return cache[4425] ?? dui(4425, 0, 0);
		}

		public static string M()
		{
			return cache[4426] ?? dui(4426, 0, 0);
		}

		public static string ManifestFileName()
		{
			return cache[4427] ?? dui(4427, 0, 0);
		}

		public static string MatchPreviewMode()
		{
			return cache[4428] ?? dui(4428, 0, 0);
		}

		public static string MoveServerPosition1()
		{
			return cache[4429] ?? dui(4429, 0, 0);
		}

		public static string MoveServerPosition2()
		{
			return cache[4430] ?? dui(4430, 0, 0);
		}

		public static string MoveServerPosition3()
		{
			return cache[4431] ?? dui(4431, 0, 0);
		}

		public static string Ms()
		{
			return cache[4432] ?? dui(4432, 0, 0);
		}

		public static string Mu()
		{
			return cache[4433] ?? dui(4433, 0, 0);
		}

		public static string MuExportResultLog()
		{
			return cache[4434] ?? dui(4434, 0, 0);
		}

		public static string MusicKey()
		{
			return cache[4435] ?? dui(4435, 0, 0);
		}

		public static string MusicLinePrefix()
		{
			return cache[4436] ?? dui(4436, 0, 0);
		}

		public static string Na()
		{
			return cache[4437] ?? dui(4437, 0, 0);
		}

		public static string NewProjectStatus()
		{
			return cache[4438] ?? dui(4438, 0, 0);
		}

		public static string NoLayersText()
		{
			return cache[4439] ?? dui(4439, 0, 0);
		}

		public static string NoProgressElementsKey()
		{
			return cache[4440] ?? dui(4440, 0, 0);
		}

		public static string NoneText()
		{
			return cache[4441] ?? dui(4441, 0, 0);
		}

		public static string NumberFormat()
		{
			return cache[4442] ?? dui(4442, 0, 0);
		}

		public static string OL()
		{
			return cache[4443] ?? dui(4443, 0, 0);
		}

		public static string ON()
		{
			return cache[4444] ?? dui(4444, 0, 0);
		}

		public static string OW()
		{
			return cache[4445] ?? dui(4445, 0, 0);
		}

		public static string OZ()
		{
			return cache[4446] ?? dui(4446, 0, 0);
		}

		public static string OffValue1()
		{
			return cache[4447] ?? dui(4447, 0, 0);
		}

		public static string OffValue2()
		{
			return cache[4448] ?? dui(4448, 0, 0);
		}

		public static string OffValue3()
		{
			return cache[4449] ?? dui(4449, 0, 0);
		}

		public static string OffValue4()
		{
			return cache[4450] ?? dui(4450, 0, 0);
		}

		public static string OffValue5()
		{
			return cache[4451] ?? dui(4451, 0, 0);
		}

		public static string OffValue6()
		{
			return cache[4452] ?? dui(4452, 0, 0);
		}

		public static string OnValue1()
		{
			return cache[4453] ?? dui(4453, 0, 0);
		}

		public static string OnValue2()
		{
			return cache[4454] ?? dui(4454, 0, 0);
		}

		public static string OnValue3()
		{
			return cache[4455] ?? dui(4455, 0, 0);
		}

		public static string OnValue4()
		{
			return cache[4456] ?? dui(4456, 0, 0);
		}

		public static string OpenProjectTitle()
		{
			return cache[4457] ?? dui(4457, 0, 0);
		}

		public static string PannerAnchorGeometry => cache[4458] ?? dui(4458, 0, 0);

		public static string PassiveMode()
		{
			return cache[4459] ?? dui(4459, 0, 0);
		}

		public static string Password()
		{
			return cache[4460] ?? dui(4460, 0, 0);
		}

		public static string PercentAlignmentCaptionKey()
		{
			return cache[4461] ?? dui(4461, 0, 0);
		}

		public static string PercentFormat()
		{
			return cache[4462] ?? dui(4462, 0, 0);
		}

		public static string PercentSign()
		{
			return cache[4463] ?? dui(4463, 0, 0);
		}

		public static string Port()
		{
			return cache[4464] ?? dui(4464, 0, 0);
		}

		public static string PortHint()
		{
			return cache[4465] ?? dui(4465, 0, 0);
		}

		public static string PortLabel()
		{
			return cache[4466] ?? dui(4466, 0, 0);
		}

		public static string PositionSizeTitleKey()
		{
			return cache[4467] ?? dui(4467, 0, 0);
		}

		/// <summary>
		/// The six Preset properties hold 4468 to 4473 in name order. Their names are identifiers
		/// only; this file reads no value from them.
		/// </summary>
		public static string Preset1280x720 => cache[4468] ?? dui(4468, 0, 0);

		public static string Preset1366x768 => cache[4469] ?? dui(4469, 0, 0);

		public static string Preset1920x1080 => cache[4470] ?? dui(4470, 0, 0);

		public static string Preset2560x1080 => cache[4471] ?? dui(4471, 0, 0);

		public static string Preset2560x1440 => cache[4472] ?? dui(4472, 0, 0);

		public static string Preset3840x2160 => cache[4473] ?? dui(4473, 0, 0);

		public static string PressedState()
		{
			return cache[4474] ?? dui(4474, 0, 0);
		}

		public static string Progress => cache[4475] ?? dui(4475, 0, 0);

		public static string ProgressListTitleKey()
		{
			return cache[4476] ?? dui(4476, 0, 0);
		}

		public static string ProgressTitleKey()
		{
			return cache[4477] ?? dui(4477, 0, 0);
		}

		public static string ProjectFileExtension()
		{
			return cache[4478] ?? dui(4478, 0, 0);
		}

		public static string ProjectFileFilter()
		{
			return cache[4479] ?? dui(4479, 0, 0);
		}

		public static string ProjectLoadFailedLog()
		{
			return cache[4480] ?? dui(4480, 0, 0);
		}

		public static string RegionBackground => cache[4481] ?? dui(4481, 0, 0);

		public static string ResetAction()
		{
			return cache[4482] ?? dui(4482, 0, 0);
		}

		public static string ResolutionComboPlaceholder()
		{
			return cache[4483] ?? dui(4483, 0, 0);
		}

		public static string ResolutionComboText()
		{
			return cache[4484] ?? dui(4484, 0, 0);
		}

		public static string ResolutionKey()
		{
			return cache[4485] ?? dui(4485, 0, 0);
		}

		public static string ResolutionLinePrefix()
		{
			return cache[4486] ?? dui(4486, 0, 0);
		}

		public static string RestoreKeyword()
		{
			return cache[4487] ?? dui(4487, 0, 0);
		}

		public static string RestoreLinePrefix()
		{
			return cache[4488] ?? dui(4488, 0, 0);
		}

		public static string RootPathHint1()
		{
			return cache[4489] ?? dui(4489, 0, 0);
		}

		public static string RootPathHint2()
		{
			return cache[4490] ?? dui(4490, 0, 0);
		}

		public static string RootPathHint3()
		{
			return cache[4491] ?? dui(4491, 0, 0);
		}

		public static string RuntimeOpenedEmbeddedLog()
		{
			return cache[4492] ?? dui(4492, 0, 0);
		}

		public static string RuntimeOpenedFromPathLog()
		{
			return cache[4493] ?? dui(4493, 0, 0);
		}

		public static string SX()
		{
			return cache[4494] ?? dui(4494, 0, 0);
		}

		public static string Sa()
		{
			return cache[4495] ?? dui(4495, 0, 0);
		}

		public static string SaveProjectTitle()
		{
			return cache[4496] ?? dui(4496, 0, 0);
		}

		public static string SecondaryFillColorCaptionKey()
		{
			return cache[4497] ?? dui(4497, 0, 0);
		}

		public static string SelectImageTitle()
		{
			return cache[4498] ?? dui(4498, 0, 0);
		}

		public static string SentenceEnd()
		{
			return cache[4499] ?? dui(4499, 0, 0);
		}

		public static string ServerLabelText1()
		{
			return cache[4500] ?? dui(4500, 0, 0);
		}

		public static string ServerLabelText2()
		{
			return cache[4501] ?? dui(4501, 0, 0);
		}

		public static string ServerLabelText3()
		{
			return cache[4502] ?? dui(4502, 0, 0);
		}

		public static string ServerLabelText4()
		{
			return cache[4503] ?? dui(4503, 0, 0);
		}

		public static string ServerNameSeparator()
		{
			return cache[4504] ?? dui(4504, 0, 0);
		}

		public static string ServerSelectAction()
		{
			return cache[4505] ?? dui(4505, 0, 0);
		}

		public static string SettingsOpenAction()
		{
			return cache[4506] ?? dui(4506, 0, 0);
		}

		public static string SettingsOpenKind()
		{
			return cache[4507] ?? dui(4507, 0, 0);
		}

		public static string SettingsSavedLog()
		{
			return cache[4508] ?? dui(4508, 0, 0);
		}

		public static string ShowLayerTooltip()
		{
			return cache[4509] ?? dui(4509, 0, 0);
		}

		public static string ShowPercentKey()
		{
			return cache[4510] ?? dui(4510, 0, 0);
		}

		public static string ShowStatusTextKey()
		{
			return cache[4511] ?? dui(4511, 0, 0);
		}

		public static string SizeSeparator()
		{
			return cache[4512] ?? dui(4512, 0, 0);
		}

		public static string Sound => cache[4513] ?? dui(4513, 0, 0);

		public static string StatusAlignmentCaptionKey()
		{
			return cache[4514] ?? dui(4514, 0, 0);
		}

		public static string StyleCaptionKey()
		{
			return cache[4515] ?? dui(4515, 0, 0);
		}

		public static string StyleEffect()
		{
			return cache[4516] ?? dui(4516, 0, 0);
		}

		public static string StyleEffectLabelKey()
		{
			return cache[4517] ?? dui(4517, 0, 0);
		}

		public static string StyleImage()
		{
			return cache[4518] ?? dui(4518, 0, 0);
		}

		public static string StyleImageLabelKey()
		{
			return cache[4519] ?? dui(4519, 0, 0);
		}

		public static string StyleStandard()
		{
			return cache[4520] ?? dui(4520, 0, 0);
		}

		public static string StyleStandardLabelKey()
		{
			return cache[4521] ?? dui(4521, 0, 0);
		}

		public static string Sw()
		{
			return cache[4522] ?? dui(4522, 0, 0);
		}

		public static string Sx()
		{
			return cache[4523] ?? dui(4523, 0, 0);
		}

		public static string TJ()
		{
			return cache[4524] ?? dui(4524, 0, 0);
		}

		public static string Test()
		{
			return cache[4525] ?? dui(4525, 0, 0);
		}

		public static string Text => cache[4526] ?? dui(4526, 0, 0);

		public static string TextColorCaptionKey()
		{
			return cache[4527] ?? dui(4527, 0, 0);
		}

		public static string TextPlacementCaptionKey()
		{
			return cache[4528] ?? dui(4528, 0, 0);
		}

		public static string TextPlacementPrimary()
		{
			return cache[4529] ?? dui(4529, 0, 0);
		}

		public static string TextPlacementPrimaryLabelKey()
		{
			return cache[4530] ?? dui(4530, 0, 0);
		}

		public static string TextPlacementSecondary()
		{
			return cache[4531] ?? dui(4531, 0, 0);
		}

		public static string TextPlacementSecondaryLabelKey()
		{
			return cache[4532] ?? dui(4532, 0, 0);
		}

		public static string TitleSeparator()
		{
			return cache[4533] ?? dui(4533, 0, 0);
		}

		public static string TopCaptionKey()
		{
			return cache[4534] ?? dui(4534, 0, 0);
		}

		public static string TrackColorCaptionKey()
		{
			return cache[4535] ?? dui(4535, 0, 0);
		}

		public static string TrackImageCaptionKey()
		{
			return cache[4536] ?? dui(4536, 0, 0);
		}

		public static string TypeAlias0A()
		{
			return cache[4537] ?? dui(4537, 0, 0);
		}

		public static string TypeAlias0B()
		{
			return cache[4538] ?? dui(4538, 0, 0);
		}

		public static string TypeAlias1A()
		{
			return cache[4539] ?? dui(4539, 0, 0);
		}

		public static string TypeAlias1B()
		{
			return cache[4540] ?? dui(4540, 0, 0);
		}

		public static string TypeAlias1C()
		{
			return cache[4541] ?? dui(4541, 0, 0);
		}

		public static string TypeAlias2A()
		{
			return cache[4542] ?? dui(4542, 0, 0);
		}

		public static string TypeAlias2B()
		{
			return cache[4543] ?? dui(4543, 0, 0);
		}

		/// <summary>
		/// Ordinal order puts TypeCode10 to TypeCode16 between TypeCode1 and TypeCode2. So
		/// TypeCode2 is 4553, not 4546, and TypeCode9 is 4560. Computing an id as 4544 plus the
		/// suffix lands on the wrong entry; only the named accessor gives the right slot.
		/// </summary>
		public static string TypeCode0()
		{
			return cache[4544] ?? dui(4544, 0, 0);
		}

		public static string TypeCode1()
		{
			return cache[4545] ?? dui(4545, 0, 0);
		}

		public static string TypeCode10()
		{
			return cache[4546] ?? dui(4546, 0, 0);
		}

		public static string TypeCode11()
		{
			return cache[4547] ?? dui(4547, 0, 0);
		}

		public static string TypeCode12()
		{
			return cache[4548] ?? dui(4548, 0, 0);
		}

		public static string TypeCode13()
		{
			return cache[4549] ?? dui(4549, 0, 0);
		}

		public static string TypeCode14()
		{
			return cache[4550] ?? dui(4550, 0, 0);
		}

		public static string TypeCode15()
		{
			return cache[4551] ?? dui(4551, 0, 0);
		}

		public static string TypeCode16()
		{
			return cache[4552] ?? dui(4552, 0, 0);
		}

		public static string TypeCode2()
		{
			return cache[4553] ?? dui(4553, 0, 0);
		}

		public static string TypeCode3()
		{
			return cache[4554] ?? dui(4554, 0, 0);
		}

		public static string TypeCode4()
		{
			return cache[4555] ?? dui(4555, 0, 0);
		}

		public static string TypeCode5()
		{
			return cache[4556] ?? dui(4556, 0, 0);
		}

		public static string TypeCode6()
		{
			return cache[4557] ?? dui(4557, 0, 0);
		}

		public static string TypeCode7()
		{
			return cache[4558] ?? dui(4558, 0, 0);
		}

		public static string TypeCode8()
		{
			return cache[4559] ?? dui(4559, 0, 0);
		}

		public static string TypeCode9()
		{
			return cache[4560] ?? dui(4560, 0, 0);
		}

		/// <summary>
		/// TypeExact0 to TypeExact5 are single digits, so here the id does equal 4561 plus the
		/// suffix.
		/// </summary>
		public static string TypeExact0()
		{
			return cache[4561] ?? dui(4561, 0, 0);
		}

		public static string TypeExact1()
		{
			return cache[4562] ?? dui(4562, 0, 0);
		}

		public static string TypeExact2()
		{
			return cache[4563] ?? dui(4563, 0, 0);
		}

		public static string TypeExact3()
		{
			return cache[4564] ?? dui(4564, 0, 0);
		}

		public static string TypeExact4()
		{
			return cache[4565] ?? dui(4565, 0, 0);
		}

		public static string TypeExact5()
		{
			return cache[4566] ?? dui(4566, 0, 0);
		}

		/// <summary>
		/// The same ordering applies: TypePrefix10 is 4569 while TypePrefix2 is 4576, and
		/// TypePrefix9 ends the group at 4583.
		/// </summary>
		public static string TypePrefix0()
		{
			return cache[4567] ?? dui(4567, 0, 0);
		}

		public static string TypePrefix1()
		{
			return cache[4568] ?? dui(4568, 0, 0);
		}

		public static string TypePrefix10()
		{
			return cache[4569] ?? dui(4569, 0, 0);
		}

		public static string TypePrefix11()
		{
			return cache[4570] ?? dui(4570, 0, 0);
		}

		public static string TypePrefix12()
		{
			return cache[4571] ?? dui(4571, 0, 0);
		}

		public static string TypePrefix13()
		{
			return cache[4572] ?? dui(4572, 0, 0);
		}

		public static string TypePrefix14()
		{
			return cache[4573] ?? dui(4573, 0, 0);
		}

		public static string TypePrefix15()
		{
			return cache[4574] ?? dui(4574, 0, 0);
		}

		public static string TypePrefix16()
		{
			return cache[4575] ?? dui(4575, 0, 0);
		}

		public static string TypePrefix2()
		{
			return cache[4576] ?? dui(4576, 0, 0);
		}

		public static string TypePrefix3()
		{
			return cache[4577] ?? dui(4577, 0, 0);
		}

		public static string TypePrefix4()
		{
			return cache[4578] ?? dui(4578, 0, 0);
		}

		public static string TypePrefix5()
		{
			return cache[4579] ?? dui(4579, 0, 0);
		}

		public static string TypePrefix6()
		{
			return cache[4580] ?? dui(4580, 0, 0);
		}

		public static string TypePrefix7()
		{
			return cache[4581] ?? dui(4581, 0, 0);
		}

		public static string TypePrefix8()
		{
			return cache[4582] ?? dui(4582, 0, 0);
		}

		public static string TypePrefix9()
		{
			return cache[4583] ?? dui(4583, 0, 0);
		}

		public static string TypeSeparator()
		{
			return cache[4584] ?? dui(4584, 0, 0);
		}

		public static string TypeSeparatorReplacement()
		{
			return cache[4585] ?? dui(4585, 0, 0);
		}

		/// <summary>
		/// This is a property, read without parentheses.
		/// </summary>
		public static string Unknown => cache[4586] ?? dui(4586, 0, 0);

		public static string UnlockLayerTooltip()
		{
			return cache[4587] ?? dui(4587, 0, 0);
		}

		public static string UnsavedChangesPrompt()
		{
			return cache[4588] ?? dui(4588, 0, 0);
		}

		public static string UnsavedChangesTitle()
		{
			return cache[4589] ?? dui(4589, 0, 0);
		}

		public static string UpdateFilesPathLabel()
		{
			return cache[4590] ?? dui(4590, 0, 0);
		}

		/// <summary>
		/// The three UpdateFlowMode texts are properties, while DefaultUpdateFlowMode is a method.
		/// </summary>
		public static string UpdateFlowModeAutomatic => cache[4591] ?? dui(4591, 0, 0);

		public static string UpdateFlowModeAutomaticAlternate => cache[4592] ?? dui(4592, 0, 0);

		public static string UpdateFlowModeDefault => cache[4593] ?? dui(4593, 0, 0);

		public static string UpdateTextCaptionKey()
		{
			return cache[4594] ?? dui(4594, 0, 0);
		}

		public static string UploadedCountLog()
		{
			return cache[4595] ?? dui(4595, 0, 0);
		}

		public static string UploadedCountMessage()
		{
			return cache[4596] ?? dui(4596, 0, 0);
		}

		public static string User()
		{
			return cache[4597] ?? dui(4597, 0, 0);
		}

		public static string UserHint1()
		{
			return cache[4598] ?? dui(4598, 0, 0);
		}

		public static string UserHint2()
		{
			return cache[4599] ?? dui(4599, 0, 0);
		}

		public static string VH()
		{
			return cache[4600] ?? dui(4600, 0, 0);
		}

		public static string VerifyLabel()
		{
			return cache[4601] ?? dui(4601, 0, 0);
		}

		public static string VisibleControlGeometry => cache[4602] ?? dui(4602, 0, 0);

		public static string Vt()
		{
			return cache[4603] ?? dui(4603, 0, 0);
		}

		public static string WB()
		{
			return cache[4604] ?? dui(4604, 0, 0);
		}

		public static string WD()
		{
			return cache[4605] ?? dui(4605, 0, 0);
		}

		public static string WF()
		{
			return cache[4606] ?? dui(4606, 0, 0);
		}

		public static string WK()
		{
			return cache[4607] ?? dui(4607, 0, 0);
		}

		public static string WM()
		{
			return cache[4608] ?? dui(4608, 0, 0);
		}

		public static string Wb()
		{
			return cache[4609] ?? dui(4609, 0, 0);
		}

		public static string WebSite => cache[4610] ?? dui(4610, 0, 0);

		public static string Wf()
		{
			return cache[4611] ?? dui(4611, 0, 0);
		}

		public static string WidthCaptionKey()
		{
			return cache[4612] ?? dui(4612, 0, 0);
		}

		public static string WindowModeKey()
		{
			return cache[4613] ?? dui(4613, 0, 0);
		}

		public static string WindowModeLinePrefix()
		{
			return cache[4614] ?? dui(4614, 0, 0);
		}

		public static string Wz()
		{
			return cache[4615] ?? dui(4615, 0, 0);
		}

		public static string XH()
		{
			return cache[4616] ?? dui(4616, 0, 0);
		}

		public static string Xg()
		{
			return cache[4617] ?? dui(4617, 0, 0);
		}

		public static string Y()
		{
			return cache[4618] ?? dui(4618, 0, 0);
		}

		public static string ZoomLabelKey()
		{
			return cache[4619] ?? dui(4619, 0, 0);
		}

		public static string ZoomLabelSeparator()
		{
			return cache[4620] ?? dui(4620, 0, 0);
		}

		public static string ZoomLabelSuffix()
		{
			return cache[4621] ?? dui(4621, 0, 0);
		}

		/// <summary>
		/// The lowercase names start here at 4622, after every uppercase name ending with
		/// ZoomLabelSuffix at 4621. A shorter name sorts before its longer extensions, so aA comes
		/// before aAQ.
		/// </summary>
		public static string aA()
		{
			return cache[4622] ?? dui(4622, 0, 0);
		}

		public static string aAQ()
		{
			return cache[4623] ?? dui(4623, 0, 0);
		}

		public static string aAf()
		{
			return cache[4624] ?? dui(4624, 0, 0);
		}

		public static string aAp()
		{
			return cache[4625] ?? dui(4625, 0, 0);
		}

		public static string aAr()
		{
			return cache[4626] ?? dui(4626, 0, 0);
		}

		public static string aBc()
		{
			return cache[4627] ?? dui(4627, 0, 0);
		}

		public static string aCN()
		{
			return cache[4628] ?? dui(4628, 0, 0);
		}

		public static string aCT()
		{
			return cache[4629] ?? dui(4629, 0, 0);
		}

		public static string aCU()
		{
			return cache[4630] ?? dui(4630, 0, 0);
		}

		public static string aCX()
		{
			return cache[4631] ?? dui(4631, 0, 0);
		}

		public static string aCZ()
		{
			return cache[4632] ?? dui(4632, 0, 0);
		}

		public static string aCt()
		{
			return cache[4633] ?? dui(4633, 0, 0);
		}

		public static string aCv()
		{
			return cache[4634] ?? dui(4634, 0, 0);
		}

		public static string aCw()
		{
			return cache[4635] ?? dui(4635, 0, 0);
		}

		public static string aCy()
		{
			return cache[4636] ?? dui(4636, 0, 0);
		}

		public static string aDI()
		{
			return cache[4637] ?? dui(4637, 0, 0);
		}

		public static string aDK()
		{
			return cache[4638] ?? dui(4638, 0, 0);
		}

		public static string aDM()
		{
			return cache[4639] ?? dui(4639, 0, 0);
		}

		public static string aDO()
		{
			return cache[4640] ?? dui(4640, 0, 0);
		}

		public static string aDQ()
		{
			return cache[4641] ?? dui(4641, 0, 0);
		}

		public static string aDS()
		{
			return cache[4642] ?? dui(4642, 0, 0);
		}

		public static string aDU()
		{
			return cache[4643] ?? dui(4643, 0, 0);
		}

		public static string aDa()
		{
			return cache[4644] ?? dui(4644, 0, 0);
		}

		public static string aDc()
		{
			return cache[4645] ?? dui(4645, 0, 0);
		}

		public static string aDe()
		{
			return cache[4646] ?? dui(4646, 0, 0);
		}

		public static string aDg()
		{
			return cache[4647] ?? dui(4647, 0, 0);
		}

		public static string aEA()
		{
			return cache[4648] ?? dui(4648, 0, 0);
		}

		public static string aEC()
		{
			return cache[4649] ?? dui(4649, 0, 0);
		}

		public static string aEE()
		{
			return cache[4650] ?? dui(4650, 0, 0);
		}

		public static string aEO()
		{
			return cache[4651] ?? dui(4651, 0, 0);
		}

		public static string aEf()
		{
			return cache[4652] ?? dui(4652, 0, 0);
		}

		public static string aEp()
		{
			return cache[4653] ?? dui(4653, 0, 0);
		}

		public static string aEr()
		{
			return cache[4654] ?? dui(4654, 0, 0);
		}

		public static string aFB()
		{
			return cache[4655] ?? dui(4655, 0, 0);
		}

		public static string aFD()
		{
			return cache[4656] ?? dui(4656, 0, 0);
		}

		public static string aFE()
		{
			return cache[4657] ?? dui(4657, 0, 0);
		}

		public static string aFK()
		{
			return cache[4658] ?? dui(4658, 0, 0);
		}

		public static string aFM()
		{
			return cache[4659] ?? dui(4659, 0, 0);
		}

		public static string aFO()
		{
			return cache[4660] ?? dui(4660, 0, 0);
		}

		public static string aFQ()
		{
			return cache[4661] ?? dui(4661, 0, 0);
		}

		public static string aFT()
		{
			return cache[4662] ?? dui(4662, 0, 0);
		}

		public static string aFV()
		{
			return cache[4663] ?? dui(4663, 0, 0);
		}

		public static string aFa()
		{
			return cache[4664] ?? dui(4664, 0, 0);
		}

		public static string aFc()
		{
			return cache[4665] ?? dui(4665, 0, 0);
		}

		public static string aFe()
		{
			return cache[4666] ?? dui(4666, 0, 0);
		}

		public static string aFf()
		{
			return cache[4667] ?? dui(4667, 0, 0);
		}

		public static string aFh()
		{
			return cache[4668] ?? dui(4668, 0, 0);
		}

		public static string aFj()
		{
			return cache[4669] ?? dui(4669, 0, 0);
		}

		public static string aFl()
		{
			return cache[4670] ?? dui(4670, 0, 0);
		}

		public static string aFn()
		{
			return cache[4671] ?? dui(4671, 0, 0);
		}

		public static string aFp()
		{
			return cache[4672] ?? dui(4672, 0, 0);
		}

		public static string aFr()
		{
			return cache[4673] ?? dui(4673, 0, 0);
		}

		public static string aFv()
		{
			return cache[4674] ?? dui(4674, 0, 0);
		}

		public static string aFy()
		{
			return cache[4675] ?? dui(4675, 0, 0);
		}

		public static string aG()
		{
			return cache[4676] ?? dui(4676, 0, 0);
		}

		public static string aGB()
		{
			return cache[4677] ?? dui(4677, 0, 0);
		}

		public static string aGD()
		{
			return cache[4678] ?? dui(4678, 0, 0);
		}

		public static string aGI()
		{
			return cache[4679] ?? dui(4679, 0, 0);
		}

		public static string aGJ()
		{
			return cache[4680] ?? dui(4680, 0, 0);
		}

		public static string aGK()
		{
			return cache[4681] ?? dui(4681, 0, 0);
		}

		public static string aGL()
		{
			return cache[4682] ?? dui(4682, 0, 0);
		}

		public static string aGM()
		{
			return cache[4683] ?? dui(4683, 0, 0);
		}

		public static string aGN()
		{
			return cache[4684] ?? dui(4684, 0, 0);
		}

		public static string aGO()
		{
			return cache[4685] ?? dui(4685, 0, 0);
		}

		public static string aGP()
		{
			return cache[4686] ?? dui(4686, 0, 0);
		}

		public static string aGQ()
		{
			return cache[4687] ?? dui(4687, 0, 0);
		}

		public static string aGR()
		{
			return cache[4688] ?? dui(4688, 0, 0);
		}

		public static string aGS()
		{
			return cache[4689] ?? dui(4689, 0, 0);
		}

		public static string aGT()
		{
			return cache[4690] ?? dui(4690, 0, 0);
		}

		public static string aGZ()
		{
			return cache[4691] ?? dui(4691, 0, 0);
		}

		public static string aGb()
		{
			return cache[4692] ?? dui(4692, 0, 0);
		}

		public static string aGc()
		{
			return cache[4693] ?? dui(4693, 0, 0);
		}

		public static string aGi()
		{
			return cache[4694] ?? dui(4694, 0, 0);
		}

		public static string aGj()
		{
			return cache[4695] ?? dui(4695, 0, 0);
		}

		public static string aGk()
		{
			return cache[4696] ?? dui(4696, 0, 0);
		}

		public static string aGl()
		{
			return cache[4697] ?? dui(4697, 0, 0);
		}

		public static string aGm()
		{
			return cache[4698] ?? dui(4698, 0, 0);
		}

		public static string aGn()
		{
			return cache[4699] ?? dui(4699, 0, 0);
		}

		public static string aGo()
		{
			return cache[4700] ?? dui(4700, 0, 0);
		}

		public static string aGp()
		{
			return cache[4701] ?? dui(4701, 0, 0);
		}

		public static string aGq()
		{
			return cache[4702] ?? dui(4702, 0, 0);
		}

		public static string aGr()
		{
			return cache[4703] ?? dui(4703, 0, 0);
		}

		public static string aGs()
		{
			return cache[4704] ?? dui(4704, 0, 0);
		}

		public static string aGt()
		{
			return cache[4705] ?? dui(4705, 0, 0);
		}

		public static string aHD()
		{
			return cache[4706] ?? dui(4706, 0, 0);
		}

		public static string aHH()
		{
			return cache[4707] ?? dui(4707, 0, 0);
		}

		public static string aHM()
		{
			return cache[4708] ?? dui(4708, 0, 0);
		}

		public static string aHP()
		{
			return cache[4709] ?? dui(4709, 0, 0);
		}

		public static string aHQ()
		{
			return cache[4710] ?? dui(4710, 0, 0);
		}

		public static string aHR()
		{
			return cache[4711] ?? dui(4711, 0, 0);
		}

		public static string aHT()
		{
			return cache[4712] ?? dui(4712, 0, 0);
		}

		public static string aHU()
		{
			return cache[4713] ?? dui(4713, 0, 0);
		}

		public static string aHV()
		{
			return cache[4714] ?? dui(4714, 0, 0);
		}

		public static string aHW()
		{
			return cache[4715] ?? dui(4715, 0, 0);
		}

		public static string aHg()
		{
			return cache[4716] ?? dui(4716, 0, 0);
		}

		public static string aHh()
		{
			return cache[4717] ?? dui(4717, 0, 0);
		}

		public static string aHn()
		{
			return cache[4718] ?? dui(4718, 0, 0);
		}

		public static string aHo()
		{
			return cache[4719] ?? dui(4719, 0, 0);
		}

		public static string aHp()
		{
			return cache[4720] ?? dui(4720, 0, 0);
		}

		public static string aHq()
		{
			return cache[4721] ?? dui(4721, 0, 0);
		}

		public static string aHr()
		{
			return cache[4722] ?? dui(4722, 0, 0);
		}

		public static string aHt()
		{
			return cache[4723] ?? dui(4723, 0, 0);
		}

		public static string aHu()
		{
			return cache[4724] ?? dui(4724, 0, 0);
		}

		public static string aHv()
		{
			return cache[4725] ?? dui(4725, 0, 0);
		}

		public static string aIB()
		{
			return cache[4726] ?? dui(4726, 0, 0);
		}

		public static string aIP()
		{
			return cache[4727] ?? dui(4727, 0, 0);
		}

		public static string aIQ()
		{
			return cache[4728] ?? dui(4728, 0, 0);
		}

		public static string aIR()
		{
			return cache[4729] ?? dui(4729, 0, 0);
		}

		public static string aIS()
		{
			return cache[4730] ?? dui(4730, 0, 0);
		}

		public static string aIT()
		{
			return cache[4731] ?? dui(4731, 0, 0);
		}

		public static string aIU()
		{
			return cache[4732] ?? dui(4732, 0, 0);
		}

		public static string aIV()
		{
			return cache[4733] ?? dui(4733, 0, 0);
		}

		public static string aIX()
		{
			return cache[4734] ?? dui(4734, 0, 0);
		}

		public static string aIp()
		{
			return cache[4735] ?? dui(4735, 0, 0);
		}

		public static string aIq()
		{
			return cache[4736] ?? dui(4736, 0, 0);
		}

		public static string aIr()
		{
			return cache[4737] ?? dui(4737, 0, 0);
		}

		public static string aIs()
		{
			return cache[4738] ?? dui(4738, 0, 0);
		}

		public static string aIt()
		{
			return cache[4739] ?? dui(4739, 0, 0);
		}

		public static string aIu()
		{
			return cache[4740] ?? dui(4740, 0, 0);
		}

		public static string aIx()
		{
			return cache[4741] ?? dui(4741, 0, 0);
		}

		public static string aJM()
		{
			return cache[4742] ?? dui(4742, 0, 0);
		}

		public static string aJN()
		{
			return cache[4743] ?? dui(4743, 0, 0);
		}

		public static string aJO()
		{
			return cache[4744] ?? dui(4744, 0, 0);
		}

		public static string aJR()
		{
			return cache[4745] ?? dui(4745, 0, 0);
		}

		public static string aJS()
		{
			return cache[4746] ?? dui(4746, 0, 0);
		}

		public static string aJT()
		{
			return cache[4747] ?? dui(4747, 0, 0);
		}

		public static string aJU()
		{
			return cache[4748] ?? dui(4748, 0, 0);
		}

		public static string aJV()
		{
			return cache[4749] ?? dui(4749, 0, 0);
		}

		public static string aJW()
		{
			return cache[4750] ?? dui(4750, 0, 0);
		}

		public static string aJX()
		{
			return cache[4751] ?? dui(4751, 0, 0);
		}

		public static string aJY()
		{
			return cache[4752] ?? dui(4752, 0, 0);
		}

		public static string aJZ()
		{
			return cache[4753] ?? dui(4753, 0, 0);
		}

		public static string aJk()
		{
			return cache[4754] ?? dui(4754, 0, 0);
		}

		public static string aJl()
		{
			return cache[4755] ?? dui(4755, 0, 0);
		}

		public static string aJm()
		{
			return cache[4756] ?? dui(4756, 0, 0);
		}

		public static string aJn()
		{
			return cache[4757] ?? dui(4757, 0, 0);
		}

		public static string aJo()
		{
			return cache[4758] ?? dui(4758, 0, 0);
		}

		public static string aJq()
		{
			return cache[4759] ?? dui(4759, 0, 0);
		}

		public static string aJr()
		{
			return cache[4760] ?? dui(4760, 0, 0);
		}

		public static string aJs()
		{
			return cache[4761] ?? dui(4761, 0, 0);
		}

		public static string aJt()
		{
			return cache[4762] ?? dui(4762, 0, 0);
		}

		public static string aJu()
		{
			return cache[4763] ?? dui(4763, 0, 0);
		}

		public static string aJv()
		{
			return cache[4764] ?? dui(4764, 0, 0);
		}

		public static string aJw()
		{
			return cache[4765] ?? dui(4765, 0, 0);
		}

		public static string aJx()
		{
			return cache[4766] ?? dui(4766, 0, 0);
		}

		public static string aJy()
		{
			return cache[4767] ?? dui(4767, 0, 0);
		}

		public static string aJz()
		{
			return cache[4768] ?? dui(4768, 0, 0);
		}

		public static string aK()
		{
			return cache[4769] ?? dui(4769, 0, 0);
		}

		public static string aKA()
		{
			return cache[4770] ?? dui(4770, 0, 0);
		}

		public static string aKB()
		{
			return cache[4771] ?? dui(4771, 0, 0);
		}

		public static string aKC()
		{
			return cache[4772] ?? dui(4772, 0, 0);
		}

		public static string aKD()
		{
			return cache[4773] ?? dui(4773, 0, 0);
		}

		public static string aKE()
		{
			return cache[4774] ?? dui(4774, 0, 0);
		}

		public static string aKF()
		{
			return cache[4775] ?? dui(4775, 0, 0);
		}

		public static string aKG()
		{
			return cache[4776] ?? dui(4776, 0, 0);
		}

		public static string aKN()
		{
			return cache[4777] ?? dui(4777, 0, 0);
		}

		public static string aKP()
		{
			return cache[4778] ?? dui(4778, 0, 0);
		}

		public static string aKQ()
		{
			return cache[4779] ?? dui(4779, 0, 0);
		}

		public static string aKR()
		{
			return cache[4780] ?? dui(4780, 0, 0);
		}

		public static string aKS()
		{
			return cache[4781] ?? dui(4781, 0, 0);
		}

		public static string aKT()
		{
			return cache[4782] ?? dui(4782, 0, 0);
		}

		public static string aKU()
		{
			return cache[4783] ?? dui(4783, 0, 0);
		}

		public static string aKa()
		{
			return cache[4784] ?? dui(4784, 0, 0);
		}

		public static string aKb()
		{
			return cache[4785] ?? dui(4785, 0, 0);
		}

		public static string aKc()
		{
			return cache[4786] ?? dui(4786, 0, 0);
		}

		public static string aKd()
		{
			return cache[4787] ?? dui(4787, 0, 0);
		}

		public static string aKe()
		{
			return cache[4788] ?? dui(4788, 0, 0);
		}

		public static string aKf()
		{
			return cache[4789] ?? dui(4789, 0, 0);
		}

		public static string aKm()
		{
			return cache[4790] ?? dui(4790, 0, 0);
		}

		public static string aKo()
		{
			return cache[4791] ?? dui(4791, 0, 0);
		}

		public static string aKp()
		{
			return cache[4792] ?? dui(4792, 0, 0);
		}

		public static string aKq()
		{
			return cache[4793] ?? dui(4793, 0, 0);
		}

		public static string aKr()
		{
			return cache[4794] ?? dui(4794, 0, 0);
		}

		public static string aKs()
		{
			return cache[4795] ?? dui(4795, 0, 0);
		}

		public static string aKt()
		{
			return cache[4796] ?? dui(4796, 0, 0);
		}

		public static string aKu()
		{
			return cache[4797] ?? dui(4797, 0, 0);
		}

		public static string aLA()
		{
			return cache[4798] ?? dui(4798, 0, 0);
		}

		public static string aLB()
		{
			return cache[4799] ?? dui(4799, 0, 0);
		}

		public static string aLC()
		{
			return cache[4800] ?? dui(4800, 0, 0);
		}

		public static string aLa()
		{
			return cache[4801] ?? dui(4801, 0, 0);
		}

		public static string aLb()
		{
			return cache[4802] ?? dui(4802, 0, 0);
		}

		public static string aN()
		{
			return cache[4803] ?? dui(4803, 0, 0);
		}

		public static string aaY()
		{
			return cache[4804] ?? dui(4804, 0, 0);
		}

		public static string abL()
		{
			return cache[4805] ?? dui(4805, 0, 0);
		}

		public static string abO()
		{
			return cache[4806] ?? dui(4806, 0, 0);
		}

		public static string abQ()
		{
			return cache[4807] ?? dui(4807, 0, 0);
		}

		public static string abm()
		{
			return cache[4808] ?? dui(4808, 0, 0);
		}

		public static string abo()
		{
			return cache[4809] ?? dui(4809, 0, 0);
		}

		public static string ac()
		{
			return cache[4810] ?? dui(4810, 0, 0);
		}

		public static string acC()
		{
			return cache[4811] ?? dui(4811, 0, 0);
		}

		public static string acE()
		{
			return cache[4812] ?? dui(4812, 0, 0);
		}

		public static string acF()
		{
			return cache[4813] ?? dui(4813, 0, 0);
		}

		public static string acH()
		{
			return cache[4814] ?? dui(4814, 0, 0);
		}

		public static string acK()
		{
			return cache[4815] ?? dui(4815, 0, 0);
		}

		public static string acL()
		{
			return cache[4816] ?? dui(4816, 0, 0);
		}

		public static string acN()
		{
			return cache[4817] ?? dui(4817, 0, 0);
		}

		public static string acP()
		{
			return cache[4818] ?? dui(4818, 0, 0);
		}

		public static string acR()
		{
			return cache[4819] ?? dui(4819, 0, 0);
		}

		public static string acX()
		{
			return cache[4820] ?? dui(4820, 0, 0);
		}

		public static string aca()
		{
			return cache[4821] ?? dui(4821, 0, 0);
		}

		public static string acc()
		{
			return cache[4822] ?? dui(4822, 0, 0);
		}

		public static string acf()
		{
			return cache[4823] ?? dui(4823, 0, 0);
		}

		public static string aci()
		{
			return cache[4824] ?? dui(4824, 0, 0);
		}

		public static string acl()
		{
			return cache[4825] ?? dui(4825, 0, 0);
		}

		public static string acn()
		{
			return cache[4826] ?? dui(4826, 0, 0);
		}

		public static string acp()
		{
			return cache[4827] ?? dui(4827, 0, 0);
		}

		public static string acs()
		{
			return cache[4828] ?? dui(4828, 0, 0);
		}

		public static string acu()
		{
			return cache[4829] ?? dui(4829, 0, 0);
		}

		public static string acw()
		{
			return cache[4830] ?? dui(4830, 0, 0);
		}

		public static string acy()
		{
			return cache[4831] ?? dui(4831, 0, 0);
		}

		public static string adF()
		{
			return cache[4832] ?? dui(4832, 0, 0);
		}

		public static string adG()
		{
			return cache[4833] ?? dui(4833, 0, 0);
		}

		public static string adI()
		{
			return cache[4834] ?? dui(4834, 0, 0);
		}

		public static string adP()
		{
			return cache[4835] ?? dui(4835, 0, 0);
		}

		public static string adT()
		{
			return cache[4836] ?? dui(4836, 0, 0);
		}

		public static string adU()
		{
			return cache[4837] ?? dui(4837, 0, 0);
		}

		public static string adW()
		{
			return cache[4838] ?? dui(4838, 0, 0);
		}

		public static string adY()
		{
			return cache[4839] ?? dui(4839, 0, 0);
		}

		public static string adn()
		{
			return cache[4840] ?? dui(4840, 0, 0);
		}

		public static string aeC()
		{
			return cache[4841] ?? dui(4841, 0, 0);
		}

		public static string aeE()
		{
			return cache[4842] ?? dui(4842, 0, 0);
		}

		public static string aeG()
		{
			return cache[4843] ?? dui(4843, 0, 0);
		}

		public static string aeK()
		{
			return cache[4844] ?? dui(4844, 0, 0);
		}

		public static string aeL()
		{
			return cache[4845] ?? dui(4845, 0, 0);
		}

		public static string aeN()
		{
			return cache[4846] ?? dui(4846, 0, 0);
		}

		public static string aeP()
		{
			return cache[4847] ?? dui(4847, 0, 0);
		}

		public static string aeR()
		{
			return cache[4848] ?? dui(4848, 0, 0);
		}

		public static string aeT()
		{
			return cache[4849] ?? dui(4849, 0, 0);
		}

		public static string aeV()
		{
			return cache[4850] ?? dui(4850, 0, 0);
		}

		public static string aeX()
		{
			return cache[4851] ?? dui(4851, 0, 0);
		}

		public static string aeZ()
		{
			return cache[4852] ?? dui(4852, 0, 0);
		}

		public static string aee()
		{
			return cache[4853] ?? dui(4853, 0, 0);
		}

		public static string aeh()
		{
			return cache[4854] ?? dui(4854, 0, 0);
		}

		public static string aej()
		{
			return cache[4855] ?? dui(4855, 0, 0);
		}

		public static string ael()
		{
			return cache[4856] ?? dui(4856, 0, 0);
		}

		public static string aen()
		{
			return cache[4857] ?? dui(4857, 0, 0);
		}

		public static string aep()
		{
			return cache[4858] ?? dui(4858, 0, 0);
		}

		public static string aer()
		{
			return cache[4859] ?? dui(4859, 0, 0);
		}

		public static string aet()
		{
			return cache[4860] ?? dui(4860, 0, 0);
		}

		public static string aeu()
		{
			return cache[4861] ?? dui(4861, 0, 0);
		}

		public static string aew()
		{
			return cache[4862] ?? dui(4862, 0, 0);
		}

		public static string aey()
		{
			return cache[4863] ?? dui(4863, 0, 0);
		}

		public static string afQ()
		{
			return cache[4864] ?? dui(4864, 0, 0);
		}

		public static string afW()
		{
			return cache[4865] ?? dui(4865, 0, 0);
		}

		public static string afX()
		{
			return cache[4866] ?? dui(4866, 0, 0);
		}

		public static string afv()
		{
			return cache[4867] ?? dui(4867, 0, 0);
		}

		public static string afw()
		{
			return cache[4868] ?? dui(4868, 0, 0);
		}

		public static string agA()
		{
			return cache[4869] ?? dui(4869, 0, 0);
		}

		public static string agB()
		{
			return cache[4870] ?? dui(4870, 0, 0);
		}

		public static string agT()
		{
			return cache[4871] ?? dui(4871, 0, 0);
		}

		public static string agU()
		{
			return cache[4872] ?? dui(4872, 0, 0);
		}

		public static string agV()
		{
			return cache[4873] ?? dui(4873, 0, 0);
		}

		public static string agW()
		{
			return cache[4874] ?? dui(4874, 0, 0);
		}

		public static string ags()
		{
			return cache[4875] ?? dui(4875, 0, 0);
		}

		public static string agt()
		{
			return cache[4876] ?? dui(4876, 0, 0);
		}

		public static string agu()
		{
			return cache[4877] ?? dui(4877, 0, 0);
		}

		public static string agv()
		{
			return cache[4878] ?? dui(4878, 0, 0);
		}

		public static string agw()
		{
			return cache[4879] ?? dui(4879, 0, 0);
		}

		public static string ahD()
		{
			return cache[4880] ?? dui(4880, 0, 0);
		}

		public static string ahI()
		{
			return cache[4881] ?? dui(4881, 0, 0);
		}

		public static string aiI()
		{
			return cache[4882] ?? dui(4882, 0, 0);
		}

		public static string aig()
		{
			return cache[4883] ?? dui(4883, 0, 0);
		}

		public static string ajA()
		{
			return cache[4884] ?? dui(4884, 0, 0);
		}

		public static string ajB()
		{
			return cache[4885] ?? dui(4885, 0, 0);
		}

		public static string ajC()
		{
			return cache[4886] ?? dui(4886, 0, 0);
		}

		public static string ajD()
		{
			return cache[4887] ?? dui(4887, 0, 0);
		}

		public static string ajE()
		{
			return cache[4888] ?? dui(4888, 0, 0);
		}

		public static string ajF()
		{
			return cache[4889] ?? dui(4889, 0, 0);
		}

		public static string ajG()
		{
			return cache[4890] ?? dui(4890, 0, 0);
		}

		public static string ajH()
		{
			return cache[4891] ?? dui(4891, 0, 0);
		}

		public static string ajI()
		{
			return cache[4892] ?? dui(4892, 0, 0);
		}

		public static string ajJ()
		{
			return cache[4893] ?? dui(4893, 0, 0);
		}

		public static string ajK()
		{
			return cache[4894] ?? dui(4894, 0, 0);
		}

		public static string ajL()
		{
			return cache[4895] ?? dui(4895, 0, 0);
		}

		public static string ajM()
		{
			return cache[4896] ?? dui(4896, 0, 0);
		}

		public static string ajN()
		{
			return cache[4897] ?? dui(4897, 0, 0);
		}

		public static string ajP()
		{
			return cache[4898] ?? dui(4898, 0, 0);
		}

		public static string ajQ()
		{
			return cache[4899] ?? dui(4899, 0, 0);
		}

		public static string ajR()
		{
			return cache[4900] ?? dui(4900, 0, 0);
		}

		public static string ajS()
		{
			return cache[4901] ?? dui(4901, 0, 0);
		}

		public static string ajV()
		{
			return cache[4902] ?? dui(4902, 0, 0);
		}

		public static string ajW()
		{
			return cache[4903] ?? dui(4903, 0, 0);
		}

		public static string ajX()
		{
			return cache[4904] ?? dui(4904, 0, 0);
		}

		public static string ajY()
		{
			return cache[4905] ?? dui(4905, 0, 0);
		}

		public static string ajZ()
		{
			return cache[4906] ?? dui(4906, 0, 0);
		}

		public static string aja()
		{
			return cache[4907] ?? dui(4907, 0, 0);
		}

		public static string ajb()
		{
			return cache[4908] ?? dui(4908, 0, 0);
		}

		public static string ajc()
		{
			return cache[4909] ?? dui(4909, 0, 0);
		}

		public static string ajd()
		{
			return cache[4910] ?? dui(4910, 0, 0);
		}

		public static string aje()
		{
			return cache[4911] ?? dui(4911, 0, 0);
		}

		public static string ajf()
		{
			return cache[4912] ?? dui(4912, 0, 0);
		}

		public static string ajg()
		{
			return cache[4913] ?? dui(4913, 0, 0);
		}

		public static string ajh()
		{
			return cache[4914] ?? dui(4914, 0, 0);
		}

		public static string ajj()
		{
			return cache[4915] ?? dui(4915, 0, 0);
		}

		public static string ajk()
		{
			return cache[4916] ?? dui(4916, 0, 0);
		}

		public static string ajl()
		{
			return cache[4917] ?? dui(4917, 0, 0);
		}

		public static string ajm()
		{
			return cache[4918] ?? dui(4918, 0, 0);
		}

		public static string ajo()
		{
			return cache[4919] ?? dui(4919, 0, 0);
		}

		public static string ajp()
		{
			return cache[4920] ?? dui(4920, 0, 0);
		}

		public static string ajq()
		{
			return cache[4921] ?? dui(4921, 0, 0);
		}

		public static string ajr()
		{
			return cache[4922] ?? dui(4922, 0, 0);
		}

		public static string ajv()
		{
			return cache[4923] ?? dui(4923, 0, 0);
		}

		public static string ajw()
		{
			return cache[4924] ?? dui(4924, 0, 0);
		}

		public static string ajx()
		{
			return cache[4925] ?? dui(4925, 0, 0);
		}

		public static string ajy()
		{
			return cache[4926] ?? dui(4926, 0, 0);
		}

		public static string ajz()
		{
			return cache[4927] ?? dui(4927, 0, 0);
		}

		public static string akQ()
		{
			return cache[4928] ?? dui(4928, 0, 0);
		}

		public static string akR()
		{
			return cache[4929] ?? dui(4929, 0, 0);
		}

		public static string akS()
		{
			return cache[4930] ?? dui(4930, 0, 0);
		}

		public static string akT()
		{
			return cache[4931] ?? dui(4931, 0, 0);
		}

		public static string akU()
		{
			return cache[4932] ?? dui(4932, 0, 0);
		}

		public static string akV()
		{
			return cache[4933] ?? dui(4933, 0, 0);
		}

		public static string akW()
		{
			return cache[4934] ?? dui(4934, 0, 0);
		}

		public static string akX()
		{
			return cache[4935] ?? dui(4935, 0, 0);
		}

		public static string akY()
		{
			return cache[4936] ?? dui(4936, 0, 0);
		}

		public static string akZ()
		{
			return cache[4937] ?? dui(4937, 0, 0);
		}

		public static string akd()
		{
			return cache[4938] ?? dui(4938, 0, 0);
		}

		public static string akq()
		{
			return cache[4939] ?? dui(4939, 0, 0);
		}

		public static string akr()
		{
			return cache[4940] ?? dui(4940, 0, 0);
		}

		public static string aks()
		{
			return cache[4941] ?? dui(4941, 0, 0);
		}

		public static string akt()
		{
			return cache[4942] ?? dui(4942, 0, 0);
		}

		public static string aku()
		{
			return cache[4943] ?? dui(4943, 0, 0);
		}

		public static string akv()
		{
			return cache[4944] ?? dui(4944, 0, 0);
		}

		public static string akw()
		{
			return cache[4945] ?? dui(4945, 0, 0);
		}

		public static string akx()
		{
			return cache[4946] ?? dui(4946, 0, 0);
		}

		public static string aky()
		{
			return cache[4947] ?? dui(4947, 0, 0);
		}

		public static string akz()
		{
			return cache[4948] ?? dui(4948, 0, 0);
		}

		/// <summary>
		/// Lowercase b names are separate from their uppercase twins. bA is 4949, and bR is 4954
		/// against BR's 4182. bx, by and bz are 4963 to 4965 against Bx, By and Bz at 4208 to 4210.
		/// </summary>
		public static string bA()
		{
			return cache[4949] ?? dui(4949, 0, 0);
		}

		public static string bD()
		{
			return cache[4950] ?? dui(4950, 0, 0);
		}

		public static string bH()
		{
			return cache[4951] ?? dui(4951, 0, 0);
		}

		public static string bI()
		{
			return cache[4952] ?? dui(4952, 0, 0);
		}

		public static string bO()
		{
			return cache[4953] ?? dui(4953, 0, 0);
		}

		public static string bR()
		{
			return cache[4954] ?? dui(4954, 0, 0);
		}

		public static string bS()
		{
			return cache[4955] ?? dui(4955, 0, 0);
		}

		public static string bV()
		{
			return cache[4956] ?? dui(4956, 0, 0);
		}

		public static string bW()
		{
			return cache[4957] ?? dui(4957, 0, 0);
		}

		public static string bX()
		{
			return cache[4958] ?? dui(4958, 0, 0);
		}

		public static string bY()
		{
			return cache[4959] ?? dui(4959, 0, 0);
		}

		public static string bZ()
		{
			return cache[4960] ?? dui(4960, 0, 0);
		}

		public static string ba()
		{
			return cache[4961] ?? dui(4961, 0, 0);
		}

		public static string bp()
		{
			return cache[4962] ?? dui(4962, 0, 0);
		}

		public static string bx()
		{
			return cache[4963] ?? dui(4963, 0, 0);
		}

		public static string by()
		{
			return cache[4964] ?? dui(4964, 0, 0);
		}

		public static string bz()
		{
			return cache[4965] ?? dui(4965, 0, 0);
		}

		public static string cE()
		{
			return cache[4966] ?? dui(4966, 0, 0);
		}

		/// <summary>
		/// cb is 4967 and Cb is 4221.
		/// </summary>
		public static string cb()
		{
			return cache[4967] ?? dui(4967, 0, 0);
		}

		public static string dF()
		{
			return cache[4968] ?? dui(4968, 0, 0);
		}

		public static string dK()
		{
			return cache[4969] ?? dui(4969, 0, 0);
		}

		public static string dL()
		{
			return cache[4970] ?? dui(4970, 0, 0);
		}

		public static string dM()
		{
			return cache[4971] ?? dui(4971, 0, 0);
		}

		public static string dN()
		{
			return cache[4972] ?? dui(4972, 0, 0);
		}

		public static string dj()
		{
			return cache[4973] ?? dui(4973, 0, 0);
		}

		public static string dk()
		{
			return cache[4974] ?? dui(4974, 0, 0);
		}

		public static string dl()
		{
			return cache[4975] ?? dui(4975, 0, 0);
		}

		public static string dm()
		{
			return cache[4976] ?? dui(4976, 0, 0);
		}

		public static string dn()
		{
			return cache[4977] ?? dui(4977, 0, 0);
		}

		public static string eA()
		{
			return cache[4978] ?? dui(4978, 0, 0);
		}

		public static string eB()
		{
			return cache[4979] ?? dui(4979, 0, 0);
		}

		public static string eK()
		{
			return cache[4980] ?? dui(4980, 0, 0);
		}

		public static string eM()
		{
			return cache[4981] ?? dui(4981, 0, 0);
		}

		public static string eN()
		{
			return cache[4982] ?? dui(4982, 0, 0);
		}

		public static string eO()
		{
			return cache[4983] ?? dui(4983, 0, 0);
		}

		public static string eQ()
		{
			return cache[4984] ?? dui(4984, 0, 0);
		}

		public static string eR()
		{
			return cache[4985] ?? dui(4985, 0, 0);
		}

		public static string eS()
		{
			return cache[4986] ?? dui(4986, 0, 0);
		}

		public static string eU()
		{
			return cache[4987] ?? dui(4987, 0, 0);
		}

		public static string ea()
		{
			return cache[4988] ?? dui(4988, 0, 0);
		}

		public static string eb()
		{
			return cache[4989] ?? dui(4989, 0, 0);
		}

		public static string el()
		{
			return cache[4990] ?? dui(4990, 0, 0);
		}

		public static string em()
		{
			return cache[4991] ?? dui(4991, 0, 0);
		}

		/// <summary>
		/// en is the lowercase twin of En at 4293.
		/// </summary>
		public static string en()
		{
			return cache[4992] ?? dui(4992, 0, 0);
		}

		public static string eo()
		{
			return cache[4993] ?? dui(4993, 0, 0);
		}

		public static string ep()
		{
			return cache[4994] ?? dui(4994, 0, 0);
		}

		public static string eq()
		{
			return cache[4995] ?? dui(4995, 0, 0);
		}

		public static string er()
		{
			return cache[4996] ?? dui(4996, 0, 0);
		}

		public static string fA()
		{
			return cache[4997] ?? dui(4997, 0, 0);
		}

		public static string fB()
		{
			return cache[4998] ?? dui(4998, 0, 0);
		}

		public static string fC()
		{
			return cache[4999] ?? dui(4999, 0, 0);
		}

		public static string fD()
		{
			return cache[5000] ?? dui(5000, 0, 0);
		}

		public static string fE()
		{
			return cache[5001] ?? dui(5001, 0, 0);
		}

		public static string fF()
		{
			return cache[5002] ?? dui(5002, 0, 0);
		}

		public static string fG()
		{
			return cache[5003] ?? dui(5003, 0, 0);
		}

		public static string fa()
		{
			return cache[5004] ?? dui(5004, 0, 0);
		}

		public static string fb()
		{
			return cache[5005] ?? dui(5005, 0, 0);
		}

		public static string fc()
		{
			return cache[5006] ?? dui(5006, 0, 0);
		}

		public static string fd()
		{
			return cache[5007] ?? dui(5007, 0, 0);
		}

		/// <summary>
		/// fe is 5008 and Fe is 4315.
		/// </summary>
		public static string fe()
		{
			return cache[5008] ?? dui(5008, 0, 0);
		}

		public static string ff()
		{
			return cache[5009] ?? dui(5009, 0, 0);
		}

		public static string fj()
		{
			return cache[5010] ?? dui(5010, 0, 0);
		}

		public static string gA()
		{
			return cache[5011] ?? dui(5011, 0, 0);
		}

		public static string hH()
		{
			return cache[5012] ?? dui(5012, 0, 0);
		}

		/// <summary>
		/// hb, hd, hf and hi are 5013 to 5016, separate from Hb, Hd, Hf and Hi at 4361, 4362, 4364
		/// and 4366.
		/// </summary>
		public static string hb()
		{
			return cache[5013] ?? dui(5013, 0, 0);
		}

		public static string hd()
		{
			return cache[5014] ?? dui(5014, 0, 0);
		}

		public static string hf()
		{
			return cache[5015] ?? dui(5015, 0, 0);
		}

		public static string hi()
		{
			return cache[5016] ?? dui(5016, 0, 0);
		}

		public static string iA()
		{
			return cache[5017] ?? dui(5017, 0, 0);
		}

		public static string iw()
		{
			return cache[5018] ?? dui(5018, 0, 0);
		}

		public static string js()
		{
			return cache[5019] ?? dui(5019, 0, 0);
		}

		public static string ju()
		{
			return cache[5020] ?? dui(5020, 0, 0);
		}

		public static string jw()
		{
			return cache[5021] ?? dui(5021, 0, 0);
		}

		public static string kY()
		{
			return cache[5022] ?? dui(5022, 0, 0);
		}

		public static string ki()
		{
			return cache[5023] ?? dui(5023, 0, 0);
		}

		public static string mX()
		{
			return cache[5024] ?? dui(5024, 0, 0);
		}

		public static string mt()
		{
			return cache[5025] ?? dui(5025, 0, 0);
		}

		public static string mv()
		{
			return cache[5026] ?? dui(5026, 0, 0);
		}

		public static string my()
		{
			return cache[5027] ?? dui(5027, 0, 0);
		}

		public static string oE()
		{
			return cache[5028] ?? dui(5028, 0, 0);
		}

		public static string oI()
		{
			return cache[5029] ?? dui(5029, 0, 0);
		}

		public static string qg()
		{
			return cache[5030] ?? dui(5030, 0, 0);
		}

		public static string qi()
		{
			return cache[5031] ?? dui(5031, 0, 0);
		}

		public static string ud()
		{
			return cache[5032] ?? dui(5032, 0, 0);
		}

		public static string vB()
		{
			return cache[5033] ?? dui(5033, 0, 0);
		}

		public static string vC()
		{
			return cache[5034] ?? dui(5034, 0, 0);
		}

		public static string vE()
		{
			return cache[5035] ?? dui(5035, 0, 0);
		}

		public static string vZ()
		{
			return cache[5036] ?? dui(5036, 0, 0);
		}

		public static string wJ()
		{
			return cache[5037] ?? dui(5037, 0, 0);
		}

		public static string wM()
		{
			return cache[5038] ?? dui(5038, 0, 0);
		}

		public static string wY()
		{
			return cache[5039] ?? dui(5039, 0, 0);
		}

		public static string wx()
		{
			return cache[5040] ?? dui(5040, 0, 0);
		}

		public static string zC()
		{
			return cache[5041] ?? dui(5041, 0, 0);
		}

		public static string zI()
		{
			return cache[5042] ?? dui(5042, 0, 0);
		}

		public static string zK()
		{
			return cache[5043] ?? dui(5043, 0, 0);
		}

		public static string zn()
		{
			return cache[5044] ?? dui(5044, 0, 0);
		}

		public static string zp()
		{
			return cache[5045] ?? dui(5045, 0, 0);
		}

		public static string zr()
		{
			return cache[5046] ?? dui(5046, 0, 0);
		}

		public static string zt()
		{
			return cache[5047] ?? dui(5047, 0, 0);
		}

		/// <summary>
		/// zv is the last accessor at 5048, the highest index cache can hold. Any new id starts at
		/// 5049 and needs the array grown to match.
		/// </summary>
		public static string zv()
		{
			return cache[5048] ?? dui(5048, 0, 0);
		}
	}
}
