using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Reflection;
using Fensanix.Foundation.Utilities;
using Fensanix.Sbo.Garratec.Data;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;
using Fensanix.Sbo.Garratec.Data.DataObjects;
using Fensanix.Sbo.Garratec.Data.Extensions.Interfacing;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Sbo.Garratec.Data.SearchObjects;
using Fensanix.Sbo.Garratec.Data.ViewObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing
{
	#region SboProductionIssueInterface
	/// <summary>
	/// Class <c>SboProductionIssueInterface</c> is a class defining the 
	/// Production issue import from external files interface behavior.
	/// </summary>
	public class SboProductionIssueInterface : ISboProductionIssueInterface
	{
		#region Methods

		public bool CustomFileProcessing
		{
			get
			{
				return true;
			}
		}

		public string[] GetFiles(string inputPath)
		{
			return null;
		}

		public int ImportProductionIssue(string filePath, SboConnection conn, ISboProductionIssueInterfaceImportState callback)
		{
			try
			{
				TordeniaParameterValueProvider parameterValueProvider = new TordeniaParameterValueProvider(conn);
				IDictionary<string, Fensanix.Foundation.Data.Sbo.BusinessObjects.TordeniaParameterValue> extParameters = parameterValueProvider.GetParameterValuesAsDictionary("ISBOPRDI", true, true);
				string inputPath = TordeniaParameterValueProvider.GetParameterValue<string>(extParameters, "IM_I_PTH");
				Directory.CreateDirectory(inputPath);

				TordeniaProductionIssueProvider.ImportState importState = (TordeniaProductionIssueProvider.ImportState)callback;

				if (!importState.IntfLogDocEntry.HasValue)
				{
					// Here the .sem files are listed and sorted
					// A .sem file must have a corresponding .csv file
					// otherwise it must be ignored
					string[] fs = Directory.GetFiles(inputPath, "*.sem");
					// In this dictionary, key = prodOrderRefNumber, value = bitmask containing the files present for prodOrderRefNumber
					SortedDictionary<string, ImportFiles> importFiles = new SortedDictionary<string, ImportFiles>();
					foreach (string f in fs)
					{
						// Check if there is a coresponding .csv file
						if (File.Exists(Path.ChangeExtension(f, ".csv")))
						{
							string p = Path.GetFileName(f);

							int underscoreIndex = p.IndexOf('_');
							// We just search for the proper format
							// It must have the 2 chars + the prodOrderRefNumber
							if (underscoreIndex > 2)
							{
								// Search now for the underscore or dot after the prodOrderRefNumber
								underscoreIndex = p.IndexOfAny(new char[] { '_', '.' }, underscoreIndex + 1);
								// After the first underscore, the reference ends at the next
								// underscore or dot; for "CD1234_F.sem" the reference is "1234",
								// and for "LS1234.sem" it is also "1234", so the three files of
								// one order share a key.
								if (underscoreIndex > 3)
								{
									string refNumStr = p.Substring(2, underscoreIndex - 2);

									// We have the prodOrderRefNumber so check the value in dictionary
									ImportFiles bm = ImportFiles.Empty;
									// TryGetValue leaves bm at Empty when the key is new, so the
									// first file of a group starts from no bits.
									importFiles.TryGetValue(refNumStr, out bm);

									// Adjust the bitmask for this file
									switch (p.Substring(0, 2))
									{
										case Defs.ISSUE_FILE_PREFIX:
											// The character right after the reference tells a
											// finished issue ("F") from a cancelled one ("C"); any
											// other character adds no bit.
											switch (p.Substring(underscoreIndex + 1, 1))
											{
												case "F":
													bm |= ImportFiles.IssueFile;
													break;
												case "C":
													bm |= ImportFiles.OrderCanceledFile;
													break;
											}
											break;

										case Defs.ISSUED_SSCC_FILE_PREFIX:
											bm |= ImportFiles.IssuedSSCCFile;
											break;

										case Defs.RECEIPT_FILE_PREFIX:
											bm |= ImportFiles.ReceiptFile;
											break;
									}

									// Store it back in the dictionary
									importFiles[refNumStr] = bm;
								}
							}
						}
					}

					// Iterate over the dictionary and process the completed issues
					foreach (KeyValuePair<string, ImportFiles> kvp in importFiles)
					{
						// Only a group whose issue file is "_F" and whose sscc and receipt files
						// are all present is processed; a "_C" cancel file adds bit 8, so any
						// group with a cancel file never equals the finished mask and stays
						// untouched.
						if (kvp.Value == (ImportFiles.OrderFinishedFile))
						{
							try
							{
								// Notify the monitor
								callback.StartProcessing(string.Format("[{0}]", kvp.Key));

								// Remove the semaphore files of the prodOrderRef
								File.Delete(Path.Combine(inputPath, Defs.ISSUE_FILE_PREFIX + kvp.Key + "_F.sem"));
								File.Delete(Path.Combine(inputPath, Defs.ISSUED_SSCC_FILE_PREFIX + kvp.Key + ".sem"));
								File.Delete(Path.Combine(inputPath, Defs.RECEIPT_FILE_PREFIX + kvp.Key + ".sem"));

								// Here the actual file parsing and posting should happen
								int? issueDocEntry = ProcessImportFileGroup(kvp.Key, inputPath, conn);

								// Notify the import monitor
								callback.StopProcessing(TordeniaInterfaceMonitorProcessType.Summary, null, issueDocEntry);

								// archive if successfull
								try
								{
									ISOWeekDate weekDate;
									DateTimeHelper.GetISOWeekDate(DateTime.Now, out weekDate);
									// Archive folders are named by ISO week of the processing
									// time, for example "Archive/2024W07"; week numbers are padded
									// to two digits so folders sort in order.
									string path = Path.Combine(inputPath, "Archive/" + weekDate.Year.ToString("D4") + "W" + weekDate.WeekNr.ToString("D2"));
									Directory.CreateDirectory(path);

									File.Move(Path.Combine(inputPath, Defs.ISSUE_FILE_PREFIX + kvp.Key + "_F.csv"),
										Path.Combine(path, Defs.ISSUE_FILE_PREFIX + kvp.Key + "_F.csv"));
									File.Move(Path.Combine(inputPath, Defs.ISSUED_SSCC_FILE_PREFIX + kvp.Key + ".csv"),
										Path.Combine(path, Defs.ISSUED_SSCC_FILE_PREFIX + kvp.Key + ".csv"));
									File.Move(Path.Combine(inputPath, Defs.RECEIPT_FILE_PREFIX + kvp.Key + ".csv"),
										Path.Combine(path, Defs.RECEIPT_FILE_PREFIX + kvp.Key + ".csv"));
								}
								catch { }
							}
							catch (Exception ex)
							{
								s_log.Error(null, ex);
								callback.StopProcessing(TordeniaInterfaceMonitorProcessType.Error, ex.Message, null);
							}
						}
					}
				}
				else
				{
					// do the job which was submitted
					try
					{
						callback.StartProcessing(null);

						string submittedJob = importState.IntfMon.FileName;
						// A submitted job carries the order reference wrapped in brackets, as
						// written by StartProcessing in the scan branch, for example "[1234]";
						// anything else is rejected before any file is read.
						if ((submittedJob == null) || (submittedJob.Length <= 2) || (submittedJob[0] != '[') || (submittedJob[submittedJob.Length - 1] != ']'))
						{
							throw new ArgumentException(string.Empty, "FileName");
						}

						string prodOrderRef = submittedJob.Substring(1, submittedJob.Length - 2);
						// Here the actual file parsing and posting should happen
						int? issueDocEntry = ProcessImportFileGroup(prodOrderRef, inputPath, conn);

						// Notify the import monitor
						callback.StopProcessing(TordeniaInterfaceMonitorProcessType.Summary, null, issueDocEntry);
					}
					catch (Exception ex)
					{
						s_log.Error(null, ex);
						callback.StopProcessing(TordeniaInterfaceMonitorProcessType.Error, ex.Message, null);
					}

				}
			}
			catch (Exception ex)
			{
				s_log.Error(null, ex);
			}

			// Errors are logged and reported to the monitor, never thrown to the caller, so the
			// return value is always 0.
			return 0;
		}

		/// <summary>
		/// This method actually performs the processing and posting of the production out
		/// </summary>
		/// <param name="prodOrderRef"></param>
		/// <param name="inputPath"></param>
		/// <param name="conn"></param>
		/// <returns></returns>
		private int? ProcessImportFileGroup(string prodOrderRef, string inputPath, SboConnection conn)
		{
			// CD*F and LS* and CC* files
			CsvReader.Settings csvParseSettings = new CsvReader.Settings();
			csvParseSettings.FieldSeparator = Defs.CSV_FIELD_SEPARATOR;
			csvParseSettings.FieldEncloser = Defs.CSV_FIELD_ENCLOSER;

			string batchNum;
			// Keys compare case-insensitively, matching the case-insensitive item and tank
			// comparisons used when summing quantities.
			SortedDictionary<string, ItemSSCCs> issueItemTanksWithInfo = new SortedDictionary<string, ItemSSCCs>(StringComparer.InvariantCultureIgnoreCase);
			List<IssueDetailData> issueDetailData = new List<IssueDetailData>();
			int prodOrderDocEntry;

			string fileName = Path.Combine(inputPath, Defs.ISSUE_FILE_PREFIX + prodOrderRef + "_F.csv");
			using (StreamReader fileReader = new StreamReader(fileName))
			using (IEnumerator<string[]> enumerator = new CsvReader(fileReader, csvParseSettings).GetEnumerator())
			{
				// The header must be the first line; blank lines are tolerated only after it.
				if (!enumerator.MoveNext() || (enumerator.Current == null) || (enumerator.Current.Length != 9) || (enumerator.Current[0] != "OF"))
				{
					throw new System.IO.InvalidDataException("Header line in CDnnnnnn_ii_F.CSV file is not an 'OF' line with 9 columns");
				}

				// The header's document number is the production order doc entry used for all
				// postings, not the file name reference.
				prodOrderDocEntry = Convert.ToInt32(enumerator.Current[Defs.ISSUE_FILE_HEADER_DOC_NUM_COLUMN]);
				string itemCode = enumerator.Current[Defs.ISSUE_FILE_HEADER_ITEM_CODE_COLUMN];
				batchNum = enumerator.Current[Defs.ISSUE_FILE_HEADER_BATCH_NUM_COLUMN];
				double qty = Convert.ToDouble(enumerator.Current[Defs.ISSUE_FILE_HEADER_DOSED_QTY_COLUMN], Defs.CsvNumberFormat);
				DateTime prodDate = DateTime.ParseExact(enumerator.Current[Defs.ISSUE_FILE_HEADER_PROD_DATE_COLUMN], Defs.CSV_DATE_FORMAT, Defs.CsvNumberFormat);

				while (enumerator.MoveNext())
				{
					if ((enumerator.Current == null) || (enumerator.Current.Length == 0))
					{
						continue;
					}
					else if ((enumerator.Current.Length != 6) || (enumerator.Current[0] != "MP"))
					{
						throw new System.IO.InvalidDataException("Detail line in CDnnnnnn_ii_s.CSV file is not an 'MP' line with 6 columns");
					}
					else
					{
						IssueDetailData detailsData = new IssueDetailData(enumerator.Current);
						issueDetailData.Add(detailsData);

						// Issue lines are grouped per item and tank; a "0" tank has already become
						// null, so such lines share the key "item|".
						string key = string.Format("{0}|{1}", detailsData.ItemCode, detailsData.TankNr);
						ItemSSCCs itemInfo;
						if (!issueItemTanksWithInfo.TryGetValue(key, out itemInfo))
						{
							itemInfo = new ItemSSCCs();
							itemInfo.ItemCode = detailsData.ItemCode;
							itemInfo.TankNr = detailsData.TankNr;
							issueItemTanksWithInfo.Add(key, itemInfo);
						}
					}
				}
			}

			List<IssuedSSCCDetailData> issuedSSCCDetailData = new List<IssuedSSCCDetailData>();
			fileName = Path.Combine(inputPath, Defs.ISSUED_SSCC_FILE_PREFIX + prodOrderRef + ".csv");
			using (StreamReader fileReader = new StreamReader(fileName))
			using (IEnumerator<string[]> enumerator = new CsvReader(fileReader, csvParseSettings).GetEnumerator())
			{
				if (!enumerator.MoveNext() || (enumerator.Current == null) || (enumerator.Current.Length != 7) || (enumerator.Current[0] != "OF"))
				{
					throw new System.IO.InvalidDataException("Header line in LSnnnnnn_ii.CSV file is not an 'OF' line with 7 columns");
				}

				while (enumerator.MoveNext())
				{
					if ((enumerator.Current == null) || (enumerator.Current.Length == 0))
					{
						continue;
					}
					else if ((enumerator.Current.Length != 3) || (enumerator.Current[0] != "MP"))
					{
						throw new System.IO.InvalidDataException("Detail line in LSnnnnnn_ii.CSV file is not an 'MP' line with 3 columns");
					}
					else
					{
						IssuedSSCCDetailData detailsData = new IssuedSSCCDetailData(enumerator.Current);
						issuedSSCCDetailData.Add(detailsData);

						// Formatting null gives an empty field, so this key equals the no-tank key
						// from the issue file and the pallets attach to the same group.
						string detailsKey = string.Format("{0}|{1}", detailsData.ItemCode, null);
						ItemSSCCs itemInfo;
						if (!issueItemTanksWithInfo.TryGetValue(detailsKey, out itemInfo))
						{
							itemInfo = new ItemSSCCs();
							itemInfo.ItemCode = detailsData.ItemCode;
							itemInfo.TankNr = null;
							issueItemTanksWithInfo.Add(detailsKey, itemInfo);
						}
						itemInfo.SSCCs.Add(detailsData.SSCC);
					}
				}
			}

			List<ReceiptDetailData> receiptDetailData = new List<ReceiptDetailData>();
			fileName = Path.Combine(inputPath, Defs.RECEIPT_FILE_PREFIX + prodOrderRef + ".csv");
			using (StreamReader fileReader = new StreamReader(fileName))
			using (IEnumerator<string[]> enumerator = new CsvReader(fileReader, csvParseSettings).GetEnumerator())
			{
				if (!enumerator.MoveNext() || (enumerator.Current == null) || (enumerator.Current.Length != 8) || (enumerator.Current[0] != "OF"))
				{
					throw new System.IO.InvalidDataException("Header line in CCnnnnnn_ii.CSV file is not an 'OF' line with 8 columns");
				}

				while (enumerator.MoveNext())
				{
					if ((enumerator.Current == null) || (enumerator.Current.Length == 0))
					{
						continue;
					}
					else if ((enumerator.Current.Length != 4) || (enumerator.Current[0] != "LC"))
					{
						throw new System.IO.InvalidDataException("Detail line in CCnnnnnn_ii.CSV file is not an 'LC' line with 4 columns");
					}
					else
					{
						receiptDetailData.Add(new ReceiptDetailData(enumerator.Current));
					}
				}
			}

			// Since we are doing several actions, the operation has to be performed in transaction
			// All consumption and receipts run in one transaction, so a shortage or posting error
			// rolls back everything for this order; retries rerun the whole delegate, which
			// rebuilds its state from the parsed files.
			return conn.InvokeMethodInTransactionWithRetries<int?>(delegate (TordeniaDbConnection connInDelegate, object[] parameters)
			{
				TordeniaInventoryProvider freeStockProvider = new TordeniaInventoryProvider(connInDelegate);
				TordeniaOseStorageLocationProvider storageLocationsProvider = new TordeniaOseStorageLocationProvider(connInDelegate);
				TordeniaOseProductionLineProvider prodLinesProvider = new TordeniaOseProductionLineProvider(connInDelegate);
				TordeniaProductionOrderProvider prodOrderProvider = new TordeniaProductionOrderProvider((SboConnection)connInDelegate);
				TordeniaQualityStatusProvider qualityStatusProvider = new TordeniaQualityStatusProvider(connInDelegate);

				Fensanix.Sbo.Garratec.Data.BusinessObjects.TordeniaProductionOrder po;
				TordeniaProductionOrderProvider.CreatedIssues result;
				int? issueDocEntry;

				using (po = prodOrderProvider.GetBO(prodOrderDocEntry))
				{
					#region Build the free stock search parameters
					// Build the search structure with all the useful info
					List<ConsumeItemInfo> consumeItemInfos = new List<ConsumeItemInfo>();
					GetFreeStockParams freeStockParams = new GetFreeStockParams();

					freeStockParams.ExcludeDisallowedLocations = false;
					freeStockParams.ExcludeLostAndFound = true;
					freeStockParams.GroupingLevel = Data.SearchParams.InventoryGroupingLevel.LogUnitIdentKeyQualityStatus;
					freeStockParams.IsPickLocation = null;
					freeStockParams.LogisticUnitIdentificationKey = null;
					freeStockParams.OnlyFromBinLocation = false;
					freeStockParams.OrderBy = Data.SearchParams.FreeStockOrderBy.BestBeforeDateAscStorageLocationAscLogUnitIdentKeyAscBatchNumberAscQualityStatusAsc;
					freeStockParams.QualityStatusCodes = qualityStatusProvider.GetQualityStatusesCanBeUsedForProductionAsCollection();

					// Tracks quantity already taken per warehouse, location, logistic unit, item,
					// transactional key and quality status, so stock found again on a later row or
					// sscc is not drawn twice; for 10 on stock and 4 already taken, only 6 is
					// available.
					SortedDictionary<string, double> qtyConsumed = new SortedDictionary<string, double>();
					#endregion
					#region From file
					// Add the lines directly from the file with most restricting search (tank nr must be matched)
					foreach (KeyValuePair<string, ItemSSCCs> kvp in issueItemTanksWithInfo)
					{
						// Items without tank are taken from the free stock
						if (kvp.Value.TankNr == null)
						{
							// The quantity to draw is the sum of QtyDone over all no-tank issue
							// lines for this item, for example 3.5 + 1.5 = 5.
							double qtyToDo = 0;
							foreach (IssueDetailData issueDetail in issueDetailData)
							{
								if (
									((string.Compare(issueDetail.ItemCode, kvp.Value.ItemCode, true) == 0)) &&
									(issueDetail.TankNr == null))
								{
									qtyToDo += issueDetail.QtyDone;
								}
							}

							freeStockParams.ItemCode = kvp.Value.ItemCode;
							using (TordeniaGetFreeStockDetailView bos = freeStockProvider.GetFreeStock<TordeniaGetFreeStockDetailView>(freeStockParams))
							{
								// When pallets were reported, stock is drawn only from those sscc
								// values, in the order they were listed, and no shortage error is
								// raised here.
								if (kvp.Value.SSCCs.Count > 0)
								{
									List<string> ssccsNotFound = new List<string>();

									foreach (string sscc in kvp.Value.SSCCs)
									{
										// Search for this sscc. If not found, add to the not found list.
										// If found, do the logic below.
										bool isFound = false;

										bos.MoveFirst();
										while (!bos.EoF)
										{
											// Logically you will find the information you want, in several lines.
											if (string.Compare(bos.SSCC, sscc) == 0)
											{
												isFound = true;

												if (SboQuantity.IsGreaterThanZero(qtyToDo, 6))
												{
													string detailsKey = string.Format("{0}|{1}|{2}|{3}|{4}|{5}",
															bos.TordeniaWarehouseCode, bos.StorageLocation, bos.LogUnitIdentKey, bos.ItemCode, bos.ItemTransactionalInfoKey, bos.QualityStatusCode
													);

													double usedOldQty = 0;
													qtyConsumed.TryGetValue(detailsKey, out usedOldQty);
													// Rounding to six decimals keeps float leftovers
													// such as 1e-15 from counting as stock or as still
													// to do.
													var availableQty = Math.Round(bos.Quantity - usedOldQty, 6);
													if (SboQuantity.IsGreaterThanZero(availableQty, 6))
													{
														double qtyUsed = Math.Min(availableQty, qtyToDo);
														consumeItemInfos.Add(new ConsumeItemInfo()
														{
															BatchNumber1 = bos.BatchNumber,
															BatchNumber2 = bos.BatchNumber2,
															BestBeforeDate = bos.BestBeforeDate,
															ItemCode = bos.ItemCode,
															ItemDescription = null,
															LocationCode = bos.StorageLocation,
															LogisticUnitIdentKey = bos.LogUnitIdentKey,
															QualityStatusCode = bos.QualityStatusCode,
															QuantityUsed = qtyUsed,
															QuantityWaste = 0,
															SSCC = bos.SSCC
														});
														qtyToDo = Math.Round(qtyToDo - qtyUsed, 6);
														qtyConsumed[detailsKey] = Math.Round(usedOldQty + qtyUsed, 6);
													}
												}
											}

											bos.MoveNext();
										}

										if (!isFound)
										{
											ssccsNotFound.Add(sscc);
										}
									}
								}
								else
								{
									// There is no SSCC, so you will iterate in the same way as before, without the sscc match.
									bos.MoveFirst();
									// Without pallets, stock is taken in the provider's order,
									// which sorts by best before date first, until the quantity is
									// covered.
									while ((!bos.EoF) && (SboQuantity.IsGreaterThanZero(qtyToDo, 6)))
									{
										if (!kvp.Value.SSCCs.Contains(bos.SSCC))
										{
											// Logically you will find the information you want, in several lines.
											string detailsKey = string.Format("{0}|{1}|{2}|{3}|{4}|{5}",
													bos.TordeniaWarehouseCode, bos.StorageLocation, bos.LogUnitIdentKey, bos.ItemCode, bos.ItemTransactionalInfoKey, bos.QualityStatusCode
											);

											double usedOldQty = 0;
											qtyConsumed.TryGetValue(detailsKey, out usedOldQty);
											var availableQty = Math.Round(bos.Quantity - usedOldQty, 6);
											if (SboQuantity.IsGreaterThanZero(availableQty, 6))
											{
												double qtyUsed = Math.Min(availableQty, qtyToDo);
												consumeItemInfos.Add(new ConsumeItemInfo()
												{
													BatchNumber1 = bos.BatchNumber,
													BatchNumber2 = bos.BatchNumber2,
													BestBeforeDate = bos.BestBeforeDate,
													ItemCode = bos.ItemCode,
													ItemDescription = null,
													LocationCode = bos.StorageLocation,
													LogisticUnitIdentKey = bos.LogUnitIdentKey,
													QualityStatusCode = bos.QualityStatusCode,
													QuantityUsed = qtyUsed,
													SSCC = bos.SSCC
												});
												qtyToDo = Math.Round(qtyToDo - qtyUsed, 6);
												qtyConsumed[detailsKey] = Math.Round(usedOldQty + qtyUsed, 6);
											}
										}

										bos.MoveNext();
									}

									// and cleanup if can't satisfy we'll do it in SAP transaction, no need to rollback, 
									// it's cheaper and safer
									if (SboQuantity.IsGreaterThanZero(qtyToDo, 6))
									{
										throw new Fensanix.Foundation.FensanixException(FensanixErrors.NotEnoughStockToPerformIssue(s_log, kvp.Key, null, null, null));
									}
								}
							}

							continue;
						}

						// Now search for the tank based locations
						double tankQtyToDo = 0;
						foreach (IssueDetailData issueDetail in issueDetailData)
						{
							if (
								((string.Compare(issueDetail.ItemCode, kvp.Value.ItemCode, true) == 0)) &&
								((string.Compare(issueDetail.TankNr, kvp.Value.TankNr, true) == 0)))
							{
								tankQtyToDo += issueDetail.QtyDone;
							}
						}

						// Call the version that doesnt require params
						bool isFullLUDistributed = false;
						var tankItemsToConsume = storageLocationsProvider.GetItemsToConsume(kvp.Value.TankNr, null, kvp.Value.ItemCode, null, null, null, null, tankQtyToDo, false, out isFullLUDistributed);

						foreach (InventoryItemInfo oii in tankItemsToConsume)
						{
							consumeItemInfos.Add(new ConsumeItemInfo()
							{
								BatchNumber1 = oii.BatchNumber,
								BatchNumber2 = oii.SecondBatchNumber,
								BestBeforeDate = oii.BestBeforeDate,
								ItemCode = oii.ItemCode,
								ItemDescription = oii.ItemDescription,
								LocationCode = oii.LocationCode,
								LogisticUnitIdentKey = oii.LogisticUnitIdentKey,
								QualityStatusCode = oii.QualityStatusCode,
								QuantityUsed = oii.Quantity,
								SSCC = oii.SSCC
							});
						}
					}
					#endregion

					#region Log the locations
					StringBuilder sb = new StringBuilder();
					ReflectionHelper.DumpObject(consumeItemInfos.GetType(), "consumeItemInfos", consumeItemInfos, null, 2, sb);
					s_log.Info(sb.ToString());
					#endregion

					// Log the receipts
					foreach (ReceiptDetailData rcptDetailData in receiptDetailData)
					{
						// Receipt lines map to item references padded to two digits, so line "3"
						// becomes "LC03IN".
						string itemRef = string.Format("LC{0}IN", rcptDetailData.LineNr.PadLeft(2, '0'));
						s_log.InfoFormat("[{0}] : {1} to '{2}'", prodOrderDocEntry, rcptDetailData.QtyDone, itemRef);
					}

					// <!-- Post the production issue and produce -->
					// Call the method for production issue
					result = prodOrderProvider.Consume(prodOrderDocEntry, consumeItemInfos);

					// And then post the Receipt
					TordeniaOseProductionLine prodLine = prodLinesProvider.GetBO(po.ProductionLineCode);

					foreach (ReceiptDetailData rcptDetailData in receiptDetailData)
					{
						string itemRef = string.Format("LC{0}IN", rcptDetailData.LineNr.PadLeft(2, '0'));
						GeneratedBatchAndBestBeforeDateInfo fbb = new GeneratedBatchAndBestBeforeDateInfo()
						{
							BatchNumber = batchNum,
							BatchNumber2 = null,
							BestBeforeDate = null
						};

						prodOrderProvider.ProduceExtended(prodOrderDocEntry, rcptDetailData.QtyDone, itemRef, null, null, null, true, true, null, null, fbb, null, null, null, null);
					}

					issueDocEntry = result.IssueUsedMaterialDocEntry;
				}
				return issueDocEntry;
			}
			);
		}
		#endregion

		private struct IssueDetailData
		{
			internal IssueDetailData(string[] data)
				: this()
			{
				ItemCode = data[Defs.ISSUE_FILE_DETAIL_ITEM_CODE_COLUMN];
				TankNr = data[Defs.ISSUE_FILE_DETAIL_TANK_NR_COLUMN];
				QtyToDo = Convert.ToDouble(data[Defs.ISSUE_FILE_DETAIL_QTY_TODO_COLUMN], Defs.CsvNumberFormat);
				QtyDone = Convert.ToDouble(data[Defs.ISSUE_FILE_DETAIL_QTY_DONE_COLUMN], Defs.CsvNumberFormat);

				// The tank value "0" means no tank; it becomes null so these lines are drawn from
				// free stock instead of a tank.
				if (TankNr == Defs.ISSUE_FILE_DETAIL_NO_TANK_NR)
				{
					TankNr = null;
				}
			}

			public string ItemCode { get; private set; }
			public double QtyDone { get; private set; }
			public double QtyToDo { get; private set; }
			public string TankNr { get; private set; }
		}

		private struct IssuedSSCCDetailData
		{
			internal IssuedSSCCDetailData(string[] data)
				: this()
			{
				ItemCode = data[Defs.ISSUED_SSCC_FILE_DETAIL_ITEM_CODE_COLUMN];
				SSCC = data[Defs.ISSUED_SSCC_FILE_DETAIL_SSCC_COLUMN];
			}

			public string ItemCode { get; private set; }
			public string SSCC { get; private set; }
		}

		private struct ReceiptDetailData
		{
			internal ReceiptDetailData(string[] data)
				: this()
			{
				LineNr = data[Defs.RECEIPT_FILE_DETAIL_LINE_NR_COLUMN];
				QtyToDo = Convert.ToDouble(data[Defs.RECEIPT_FILE_DETAIL_QTY_TODO_COLUMN], Defs.CsvNumberFormat);
				QtyDone = Convert.ToDouble(data[Defs.RECEIPT_FILE_DETAIL_QTY_DONE_COLUMN], Defs.CsvNumberFormat);
			}

			public string LineNr { get; private set; }
			public double QtyDone { get; private set; }
			public double QtyToDo { get; private set; }
		}

		#region Defs
		private static class Defs
		{
			/// <summary>
			/// Date format in files 
			/// </summary>
			public const string CSV_DATE_FORMAT = "yyyy-MM-dd";
			/// <summary>
			/// Encloser char for fields
			/// </summary>
			public const char CSV_FIELD_ENCLOSER = '"';
			/// <summary>
			/// Field separator char
			/// </summary>
			public const char CSV_FIELD_SEPARATOR = ';';

			/// <summary>
			/// Column of item code in sscc detail lines
			/// </summary>
			public const int ISSUED_SSCC_FILE_DETAIL_ITEM_CODE_COLUMN = 1;
			/// <summary>
			/// Column of sscc detail lines
			/// </summary>
			public const int ISSUED_SSCC_FILE_DETAIL_SSCC_COLUMN = 2;
			/// <summary>
			/// Prefix of the command file
			/// </summary>
			public const string ISSUED_SSCC_FILE_PREFIX = "LS";

			/// <summary>
			/// Column of item code in issue detail lines
			/// </summary>
			public const int ISSUE_FILE_DETAIL_ITEM_CODE_COLUMN = 1;
			/// <summary>
			/// Special value used when there is no tank nr
			/// </summary>
			public const string ISSUE_FILE_DETAIL_NO_TANK_NR = "0";
			/// <summary>
			/// Column of qty done in issue detail lines
			/// </summary>
			public const int ISSUE_FILE_DETAIL_QTY_DONE_COLUMN = 5;
			/// <summary>
			/// Column of qty to do in issue detail lines
			/// </summary>
			public const int ISSUE_FILE_DETAIL_QTY_TODO_COLUMN = 4;
			/// <summary>
			/// Column of tank nr in issue detail lines
			/// </summary>
			public const int ISSUE_FILE_DETAIL_TANK_NR_COLUMN = 3;
			/// <summary>
			/// Column of batch nr in issue header
			/// </summary>
			public const int ISSUE_FILE_HEADER_BATCH_NUM_COLUMN = 3;
			/// <summary>
			/// Column of prod order doc entry in issue header
			/// </summary>
			public const int ISSUE_FILE_HEADER_DOC_NUM_COLUMN = 1;
			/// <summary>
			/// Column of dosed qty in issue header
			/// </summary>
			public const int ISSUE_FILE_HEADER_DOSED_QTY_COLUMN = 6;
			/// <summary>
			/// Column of item code in issue header
			/// </summary>
			public const int ISSUE_FILE_HEADER_ITEM_CODE_COLUMN = 2;
			/// <summary>
			/// Column of prod date in issue header
			/// </summary>
			public const int ISSUE_FILE_HEADER_PROD_DATE_COLUMN = 7;
			/// <summary>
			/// Prefix of the command file
			/// </summary>
			public const string ISSUE_FILE_PREFIX = "CD";

			/// <summary>
			/// Column of line number in receipt lines
			/// </summary>
			public const int RECEIPT_FILE_DETAIL_LINE_NR_COLUMN = 1;
			/// <summary>
			/// Column of the qty done in receipt lines
			/// </summary>
			public const int RECEIPT_FILE_DETAIL_QTY_DONE_COLUMN = 3;
			/// <summary>
			/// Column of the qty to do in receipt lines
			/// </summary>
			public const int RECEIPT_FILE_DETAIL_QTY_TODO_COLUMN = 2;
			/// <summary>
			/// Prefix of the command file
			/// </summary>
			public const string RECEIPT_FILE_PREFIX = "CC";

			/// <summary>
			/// Format used to import numbers in csv
			/// </summary>
			public static CultureInfo CsvNumberFormat = CultureInfo.InvariantCulture;
		}
		#endregion

		#region ItemSSCCs
		/// <summary>
		/// Class to hold information about the items to be consumed or produced
		/// </summary>
		private class ItemSSCCs
		{
			public List<string> SSCCs = new List<string>();
			public string ItemCode;
			public string TankNr;
		}
		#endregion

		#region ImportStateObject
		/// <summary>
		/// Enum to keep a track of the files already in the dictionary
		/// </summary>
		[Flags]
		private enum ImportFiles
		{
			Empty = 0,
			IssueFile = 1,
			IssuedSSCCFile = 2,
			ReceiptFile = 4,

			/// <summary>
			/// The full set of one order: issue, sscc and receipt files; the cancel bit is not part
			/// of it.
			/// </summary>
			OrderFinishedFile = IssueFile | IssuedSSCCFile | ReceiptFile,
			OrderCanceledFile = 8
		}
		#endregion

		#region Fields

		/// <summary>
		/// Class logger
		/// </summary>
		private static readonly ILog s_log = LogProvider.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		#endregion

		#region IDs
		/// <summary>
		/// List of the ids used in the extension
		/// </summary>
		public static class IDs
		{
			public const string ExtCode = "PRDIS-GR";
			public const string ExtParamInputPath = ExtCode + ".IM_I_PTH";
		}
		#endregion
	}
	#endregion
}
