/*
 * Backs an article import window that works with Excel workbooks. Export builds an xlsx template,
 * writes it to a chosen path and tries to open it. The template's header columns come from
 * translations, and its first column lists the known producing units. Import reads a filled-in
 * workbook into raw rows and parses them into articles, article types and per-unit operation
 * settings, reusing existing model items or creating new ones, then saves. Every validation
 * failure goes through UpdateImportMessage, which shows the message and throws, so the first bad
 * row stops the import before SaveChanges runs.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils.Automation;
using Microsoft.Practices.Unity;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class ImportArticlesViewModel : ViewModelBase
    {
        public ICommand ImportCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand CloseWindowCommand { get; set; }

        /// <summary>
        /// Also acts as an error flag: the catch in Import only logs and shows an exception when
        /// this is still empty, so a message already set by UpdateImportMessage is kept.
        /// </summary>
        public string ImportMessage { get; set; }
        public Brush ImportMessageColor { get; set; }

        private IEnvironment environment;

        /// <summary>
        /// These three lists are null until Import loads them. The lookup helpers append newly
        /// created items to them, so later rows reuse those items and SaveChanges saves them.
        /// </summary>
        private List<IRSProxyItem> articleOperationSettings;
        private List<IRSProxyItem> articles;
        private List<IRSProxyItem> articleTypes;
        /// <summary>
        /// Order matters: entry i pairs with the i-th setting column, which is column 5 + i of a
        /// data row, because the first five columns are fixed.
        /// </summary>
        private List<IRSProxyItem> dataSettingTypes = new List<IRSProxyItem>();
        /// <summary>
        /// Targets that a row's first column can name, matched by caption. The template also lists
        /// them in its first column.
        /// </summary>
        private List<IRSProxyItem> producingUnits = new List<IRSProxyItem>();

        private ILog log;

        public ImportArticlesViewModel(IUnityContainer container, IEnvironment environment, IRSProxyItem newMeasurePoint)
            : base(container)
        {
            this.environment = environment;

            ImportCommand = new RelayCommand(Import);
            ExportCommand = new RelayCommand(Export);
            CloseWindowCommand = new RelayCommand(CloseWindow);
            log = container.Resolve<ILog>();

            this.producingUnits.AddRange(this.environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true));
            // newMeasurePoint must not be null. It is added only when it has a non-empty ID and is
            // not already in the loaded list, so it becomes a valid import target.
            if (newMeasurePoint.ID != Guid.Empty && !this.producingUnits.Contains(newMeasurePoint))
            {
                this.producingUnits.Add(newMeasurePoint);
            }

            InitializeDataSettingTypes();
        }

        private void InitializeDataSettingTypes()
        {
            // The first five entries must stay in this order, with SetupCycles fifth. Without the
            // license, GetOperationSettings stops after SetupCycles and ReadCSV reads exactly five
            // setting columns.
            dataSettingTypes.Add(environment.Model.GetItem(RSEntityTypes.RSDataOperationSettingOptimalCycleTime));
            dataSettingTypes.Add(environment.Model.GetItem(RSEntityTypes.RSDataOperationSettingCycleTimeLimit));
            dataSettingTypes.Add(environment.Model.GetItem(RSEntityTypes.RSDataOperationSettingUnitsPerCycle));
            dataSettingTypes.Add(environment.Model.GetItem(RSEntityTypes.RSDataOperationSettingGoalValueOEE));
            dataSettingTypes.Add(environment.Model.GetItem(RSEntityTypes.RSDataOperationSettingSetupCycles));
            dataSettingTypes.Add(environment.Model.GetItem(new Guid("52751a68-d834-4a73-9686-a2cf8918fe56")));
            dataSettingTypes.Add(environment.Model.GetItem(new Guid("060a50ff-d5f4-44ff-abb0-ac4e053067e5")));
            dataSettingTypes.Add(environment.Model.GetItem(new Guid("10ab24a9-1e2a-444b-b65e-70ce4c4bc3c3")));
        }

        private IWorkbook GetWorkbookTemplate()
        {
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Articles template");
            IDrawing patriarch = sheet.CreateDrawingPatriarch();

            int rowIndex = 0;
            int index = 0;
            string headerMessage = "ARTICLE_IMPORT_TEMPLATE_COLUMN_";

            IRow row = sheet.CreateRow(rowIndex++);
            IFont headerFont = workbook.CreateFont();
            headerFont.IsBold = true;
            headerFont.FontHeightInPoints = 11;
            ICellStyle headerCellStyle = workbook.CreateCellStyle();
            headerCellStyle.SetFont(headerFont);

            ICell cell;
            // Header columns come from numbered translation keys _0, _1, _2 and so on, until the
            // first key that has no translation.
            while (this.environment.TranslationExists(headerMessage + index.ToString()))
            {
                // The translation must contain a '-'. The part before it becomes the header text
                // and comment author, and the part after it becomes the cell comment; without a
                // '-', lines[1] throws.
                string[] lines = this.environment.GetLanguageString(headerMessage + index.ToString(), true).Split('-');

                cell = row.CreateCell(index);
                cell.SetCellValue(lines[0]);
                cell.CellStyle = headerCellStyle;

                IClientAnchor anchor = workbook.GetCreationHelper().CreateClientAnchor();
                // The comment box starts one column right and one row below the cell. For a header
                // cell in column 2, it spans columns 3 to 5 and rows 1 to 10.
                anchor.Col1 = cell.ColumnIndex + 1;
                anchor.Col2 = cell.ColumnIndex + 3;
                anchor.Row1 = cell.RowIndex + 1;
                anchor.Row2 = cell.RowIndex + 10;

                IComment comment = patriarch.CreateCellComment(anchor);
                comment.Author = lines[0];
                comment.String = new XSSFRichTextString(lines[1]);
                cell.CellComment = comment;

                index++;
                // Without the license, the loop stops once index reaches 10, so the template has
                // at most columns 0 to 9: five fixed columns and five setting columns.
                if (!this.environment.LicenseHandler.HasValidRSWoodEditionLicense && index > 9)
                {
                    break;
                }
            }

            // Each producing unit gets a row with its caption pre-filled in column 0, sorted by
            // caption, ready for the user to complete.
            foreach (IRSProxyItem pu in this.producingUnits.OrderBy(x => x.Caption))
            {
                row = sheet.CreateRow(rowIndex++);
                row.CreateCell(0).SetCellValue(pu.Caption);
            }

            // Only the header columns are auto-sized, so index must still hold the header count
            // here.
            for (int i = 0; i < index; ++i)
            {
                sheet.AutoSizeColumn(i);
            }

            return workbook;
        }

        private void CloseWindow()
        {
            PopupService.CloseWindow();
        }

        private void Import()
        {
            try
            {
                // Clears any previous message, so the catch below can tell whether a failure has
                // already been reported.
                this.UpdateImportMessage("", false);
                OpenFileDialog ofd = new OpenFileDialog();
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Reloaded on each import so that lookups and saves work on the current model
                    // state.
                    this.articles = this.environment.Model.GetItems(RSEntityTypes.RSArticle, true).ToList();
                    this.articleTypes = this.environment.Model.GetItems(RSEntityTypes.RSArticleType, true).ToList();
                    this.articleOperationSettings = this.environment.Model.GetItems(RSEntityTypes.RSArticleOperationSetting, true).ToList();

                    List<RawImportData> rows = this.ReadCSV(ofd);
                    List<ParsedImportData> importData = this.ParseCSVData(rows);

                    this.SaveChanges(importData);
                }
            }
            catch (Exception e)
            {
                // An exception raised by UpdateImportMessage has already set the message. Only
                // other exceptions are logged and shown here.
                if (string.IsNullOrEmpty(this.ImportMessage))
                {
                    log.UnhandledException(e, "Import");
                    this.ImportMessage = e.Message;
                    this.ImportMessageColor = Brushes.Red;
                    NotifyPropertyChanged("ImportMessage");
                    NotifyPropertyChanged("ImportMessageColor");
                }
            }
        }

        private List<RawImportData> ReadCSV(OpenFileDialog ofd)
        {
            List<RawImportData> rows = new List<RawImportData>();

            try
            {
                // XSSFWorkbook reads only the xlsx format. Any other file fails here and is
                // reported through the catch below.
                using (FileStream r = File.Open(ofd.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    IWorkbook wb = new XSSFWorkbook(r);
                    ISheet sheet = wb.GetSheetAt(0);

                    // Row 0 is treated as the header, and its cell count bounds how many setting
                    // columns are read. If row 0 is missing, this throws, and the error goes to
                    // the catch.
                    int headerSize = sheet.GetRow(0).Count();

                    for (int rowIndex = 1; rowIndex <= sheet.LastRowNum; ++rowIndex)
                    {
                        int index = 0;
                        // A row that was never written comes back null here and is skipped.
                        IRow row = sheet.GetRow(rowIndex);
                        if (row == null)
                        {
                            continue;
                        }
                        RawImportData data = new RawImportData();
                        data.RowNumber = rowIndex;

                        // ToString turns every cell, numeric ones included, into text. Empty cells
                        // become null and are later treated the same as empty strings.
                        data.MeasurePoint = row.GetCell(index++)?.ToString();
                        data.Article = row.GetCell(index++)?.ToString();
                        data.ArticleName = row.GetCell(index++)?.ToString();
                        data.ArticleType = row.GetCell(index++)?.ToString();
                        data.PlanOnMeasurePoint = row.GetCell(index++)?.ToString();
                        // Setting columns start at index 5. For example, with 13 header cells and
                        // the license, columns 5 to 13 are read. Without the license, the break
                        // after column 9 leaves five values.
                        while (index <= headerSize)
                        {
                            data.ArticleOperationSettings.Add(row.GetCell(index++)?.ToString());
                            if (!this.environment.LicenseHandler.HasValidRSWoodEditionLicense && index > 9)
                            {
                                break;
                            }
                        }

                        rows.Add(data);
                    }
                }
            }
            catch (Exception e)
            {
                // UpdateImportMessage shows the error and throws again, so the failure still
                // reaches Import.
                this.UpdateImportMessage(e.Message, true);
            }

            return rows;
        }

        private List<ParsedImportData> ParseCSVData(List<RawImportData> rows)
        {
            List<ParsedImportData> data = new List<ParsedImportData>();

            foreach (RawImportData row in rows)
            {
                // Rows without a measure point or article are skipped silently when all their
                // settings are empty. Otherwise they fail the import with their row number.
                if (!string.IsNullOrEmpty(row.MeasurePoint) && !string.IsNullOrEmpty(row.Article))
                {
                    ParsedImportData importData = new ParsedImportData();
                    importData.MeasurePoint = this.GetMeasurePoint(row);
                    // Any non-empty text in the plan column counts as yes, even "0".
                    importData.PlanOnMeasurePoint = !string.IsNullOrEmpty(row.PlanOnMeasurePoint);
                    importData.Article = this.GetArticle(row);
                    // An empty name or type cell keeps the article's current value.
                    importData.ArticleName = string.IsNullOrEmpty(row.ArticleName) ? ((dynamic)importData).Article.Name : row.ArticleName;
                    importData.ArticleType = string.IsNullOrEmpty(row.ArticleType) ? ((dynamic)importData).Article.ArticleType : this.GetArticleType(row);
                    importData.ArticleOperationSettings = this.GetOperationSettings(row, importData);

                    data.Add(importData);
                }
                else if(row.ArticleOperationSettings.Any(x => !string.IsNullOrEmpty(x)))
                {
                    this.UpdateImportMessage(this.environment.GetLanguageString("ARTICLE_IMPORT_FAIL_MISSING_MANDATORY", true) + $": {row.RowNumber}", true );
                }
            }

            return data;
        }

        private void SaveChanges(List<ParsedImportData> importDataList)
        {
            // Applies the parsed values onto the model items. Nothing reaches the model store
            // until the Save calls below.
            foreach (dynamic importData in importDataList)
            {
                foreach (dynamic settingNode in importData.ArticleOperationSettings)
                {
                    settingNode.Key.Value = settingNode.Value;
                }

                importData.Article.Name = importData.ArticleName;
                importData.Article.ArticleType = importData.ArticleType;

                if (importData.PlanOnMeasurePoint)
                {
                    importData.MeasurePoint.PlannedArticles.Add(importData.Article);
                }
            }
            
            // Whole cached lists are saved, not only the changed items. Types come before the
            // articles that reference them, and articles before the settings that reference them.
            this.environment.Model.Save(this.articleTypes);
            this.environment.Model.Save(this.articles);
            this.environment.Model.Save(this.articleOperationSettings);

            this.UpdateImportMessage(this.environment.GetLanguageString("ARTICLE_IMPORT_SUCCESS", true), false);
        }

        private void UpdateImportMessage(string message, bool error = true)
        {
            this.ImportMessage = message;
            this.ImportMessageColor = error ? Brushes.Red : Brushes.Green;
            NotifyPropertyChanged("ImportMessage");
            NotifyPropertyChanged("ImportMessageColor");

            // The bare exception carries no text. Callers rely on ImportMessage, which is already
            // set, to explain the failure.
            if(error)
            {
                throw new Exception();
            }
        }

        private IRSProxyItem GetMeasurePoint(RawImportData row)
        {
            // Matching uses exact, case-sensitive caption equality, and the first unit with that
            // caption wins.
            IRSProxyItem measurePoint = this.producingUnits.Where(x => x.Caption == row.MeasurePoint).FirstOrDefault();
            if (measurePoint == null)
            {
                this.UpdateImportMessage(this.environment.GetLanguageString("ARTICLE_IMPORT_FAIL_MISSING", true) + row.MeasurePoint, true);
            }

            return measurePoint;
        }

        private Dictionary<IRSProxyItem, double> GetOperationSettings(RawImportData row, ParsedImportData importData)
        {
            Dictionary<IRSProxyItem, double> readOperationSettings = new Dictionary<IRSProxyItem, double>();
            // Assumes the row holds at least as many setting values as this loop reaches: eight
            // with the license, five without it.
            for (int i = 0; i < this.dataSettingTypes.Count; i++)
            {
                if (!string.IsNullOrEmpty(row.ArticleOperationSettings[i]))
                {
                    double value;
                    if (double.TryParse(row.ArticleOperationSettings[i], out value))
                    {
                        readOperationSettings.Add(this.GetOperationSetting(this.dataSettingTypes[i], importData.MeasurePoint, importData.Article), value);
                    }
                    else
                    {
                        this.UpdateImportMessage(this.environment.GetLanguageString("ARTICLE_IMPORT_FAIL_NUMERICAL", true) + $": {row.RowNumber}/{this.dataSettingTypes[i].Caption}", true);
                    }
                }

                if (!this.environment.LicenseHandler.HasValidRSWoodEditionLicense && this.dataSettingTypes[i].ID == RSEntityTypes.RSDataOperationSettingSetupCycles)
                {
                    break;
                }
            }

            //Check valid limit
            var cycleTimeLimit = readOperationSettings.Where(x => ((dynamic)x.Key).SettingType.ID == RSEntityTypes.RSDataOperationSettingCycleTimeLimit).FirstOrDefault();
            // When no cycle-time-limit value was read, FirstOrDefault returns a default pair whose
            // Key is null.
            if (cycleTimeLimit.Key != null)
            {
                var optimalCycleTime = readOperationSettings.Where(x => ((dynamic)x.Key).SettingType.ID == RSEntityTypes.RSDataOperationSettingOptimalCycleTime).FirstOrDefault();

                // For example, a limit of 8 fails, a limit of 20 with an optimal time of 25 fails,
                // and 30 with 25 passes. The optimal time is compared only when it was also given.
                if (cycleTimeLimit.Value < 10 || (optimalCycleTime.Key != null && cycleTimeLimit.Value < optimalCycleTime.Value))
                {
                    this.UpdateImportMessage(this.environment.GetLanguageString("ARTICLE_IMPORT_FAIL_CYCLETIMELIMIT", true) + row.RowNumber.ToString(), true);
                }
            }

            return readOperationSettings;
        }

        private IRSProxyItem GetOperationSetting(IRSProxyItem settingType, IRSProxyItem targetPU, dynamic targetArticle)
        {
            // Finds the setting for this unit, article and type, if one exists. A newly created
            // setting goes into the cached list, so Save includes it and later rows update the
            // same object.
            dynamic setting = this.articleOperationSettings.Cast<dynamic>().Where(x => x.ProducingUnit == targetPU && x.Article == targetArticle && x.SettingType == settingType).FirstOrDefault();
            if (setting == null)
            {
                setting = this.environment.Model.CreateNew(RSEntityTypes.RSArticleOperationSetting);
                setting.Article = targetArticle;
                setting.ProducingUnit = targetPU;
                setting.SettingType = settingType;
                this.articleOperationSettings.Add(setting);
            }

            return setting;
        }
        
        private dynamic GetArticleType(RawImportData row)
        {
            // Matches by exact name. A new type is cached so that repeated names in one file share
            // a single new object.
            dynamic articleType = this.articleTypes.Where(x => ((dynamic)x).Name == row.ArticleType).FirstOrDefault();
            if (articleType == null)
            {
                articleType = this.environment.Model.CreateNew(RSEntityTypes.RSArticleType);
                articleType.Name = row.ArticleType;
                this.articleTypes.Add(articleType);
            }

            return articleType;
        }

        private dynamic GetArticle(RawImportData row)
        {
            // Matches by exact article number. New articles are cached the same way, so a number
            // repeated across rows maps to a single article.
            dynamic article = this.articles.Where(x => ((dynamic)x).ArticleNumber == row.Article).FirstOrDefault();
            if (article == null)
            {
                article = this.environment.Model.CreateNew(RSEntityTypes.RSArticle);
                article.ArticleNumber = row.Article;
                this.articles.Add(article);
            }

            return article;
        }

        private void Export()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                DefaultExt = "xlsx",
                Filter = $"{"Excel"} files (*.{"xlsx"})|*.{"xlsx"}|All files (*.*)|*.*",
                FilterIndex = 1,
                FileName = "Articles Excel Template"
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // A write failure is shown in the message area, and the method returns without
                    // trying to open the file.
                    IWorkbook workbook = this.GetWorkbookTemplate();
                    using (System.IO.FileStream fs = new System.IO.FileStream(saveFileDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        workbook.Write(fs);
                    }
                }
                catch (Exception e)
                {
                    this.environment.Log.Error(e.Message, "Export");
                    this.ImportMessage = e.Message;
                    this.ImportMessageColor = Brushes.Red;
                    NotifyPropertyChanged("ImportMessage");
                    NotifyPropertyChanged("ImportMessageColor");
                    return;
                }

                try
                {
                    // First tries the Office helper, then falls back to the shell's file
                    // association. If both fail, the error is only logged and not shown to the
                    // user.
                    MSOfficeUtils.OpenExcelDocument(saveFileDialog.FileName);
                }
                catch
                {
                    try
                    {
                        Process.Start(saveFileDialog.FileName);
                    }
                    catch (Exception e)
                    {
                        this.environment.Log.Error("Could not open excel", e, "Export");
                    }
                }
            }
        }
    }
}
