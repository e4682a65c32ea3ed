using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.UIMethods
{
    /// <summary>
    /// The page's routes to the project, editor, wizard and settings screens, and the editor and
    /// wizard pages' requests for what they work on.
    /// </summary>
    public class ScreenMethods
    {
        public const string ProjectRoute = "/project";
        public const string ProjectSavedRoute = "/project-saved";
        public const string WizardStartRoute = "/wizard-start";

        private readonly IMvxNavigationService navigationService;
        private readonly JSBridgeEngine engine;

        public ScreenMethods(IMvxNavigationService navigationService, JSBridgeEngine engine)
        {
            this.navigationService = navigationService;
            this.engine = engine;
        }

        /// <summary>
        /// Opens the project management screen. Data: "material" (article of the inserted
        /// material), "types" (ProjectManagmentTypeEnum names, an array or comma-separated) and
        /// "selected" (the one shown first), all optional.
        /// </summary>
        [JSBridgeMethod("ws/project/management")]
        public async Task OpenProjectManagement(JObject data)
        {
            string[] types;
            string[] selected;
            try
            {
                types = ListNames(data?["types"]);
                selected = ListNames(data?["selected"]);
            }
            catch (ArgumentException e)
            {
                LannorelLogger.Instance.Error($"Project management: {e.Message}");
                await engine.PushToUI(JSBridgeContainer.BedRequest);
                return;
            }

            var bundle = new Dictionary<string, string>
            {
                [ProjectManagementViewModel.MaterialKey] = (string)data?["material"],
                [ProjectManagementViewModel.TypesKey] = types == null ? null : string.Join(",", types),
                [ProjectManagementViewModel.SelectedKey] = selected?.FirstOrDefault(),
            };
            await navigationService.Navigate(new MvxViewModelRequest<ProjectManagementViewModel>(new MvxBundle(bundle), null));
        }

        /// <summary>
        /// Opens the editor on a project file ("projectPath"), or on a new project ("material",
        /// "applicationType", "content").
        /// </summary>
        [JSBridgeMethod("ws/editor/open")]
        public Task OpenEditor(EditorViewModelParameter parameter)
        {
            return navigationService.Navigate<EditorViewModel, EditorViewModelParameter>(parameter ?? new EditorViewModelParameter());
        }

        /// <summary>
        /// The editor page asks for its project; it gets it on "/project".
        /// </summary>
        [JSBridgeMethod("ws/editor/project")]
        public Task SendProject()
        {
            return Current<EditorViewModel>(editor => engine.PushToUI(JSBridgeContainer.Create(ProjectRoute, editor.Project())));
        }

        /// <summary>
        /// The editor page saves its project ("content", optionally "material") through the save
        /// dialog; the saved file's name and path come back on "/project-saved".
        /// </summary>
        [JSBridgeMethod("ws/project/save")]
        public Task SaveProject(JObject data)
        {
            return Current<EditorViewModel>(async editor =>
            {
                var path = await editor.SaveProject(data);
                if (path != null)
                {
                    await engine.PushToUI(JSBridgeContainer.Create(ProjectSavedRoute, new JObject
                    {
                        ["name"] = Path.GetFileNameWithoutExtension(path),
                        ["path"] = path,
                    }));
                }
            });
        }

        /// <summary>
        /// Opens the application wizard ("material", "applicationType", "projectPath").
        /// </summary>
        [JSBridgeMethod("ws/wizard/open")]
        public Task OpenWizard(WizardParameter parameter)
        {
            return navigationService.Navigate<WizardViewModel, WizardParameter>(parameter ?? new WizardParameter());
        }

        /// <summary>
        /// The wizard page asks what it starts with; it gets it on "/wizard-start".
        /// </summary>
        [JSBridgeMethod("ws/wizard/start")]
        public Task SendWizardStart()
        {
            return Current<WizardViewModel>(wizard => engine.PushToUI(JSBridgeContainer.Create(WizardStartRoute, wizard.Start())));
        }

        /// <summary>
        /// Opens the printer settings of the printer of the address "printer", or of the current
        /// printer.
        /// </summary>
        [JSBridgeMethod("ws/settings/open")]
        public Task OpenSettings(JObject data)
        {
            return navigationService.Navigate<SettingsViewModel, string>((string)data?["printer"]);
        }

        /// <summary>
        /// The ProjectManagmentTypeEnum names of an array or a comma-separated text; null for none.
        /// </summary>
        private static string[] ListNames(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }

            var names = token is JArray array ? array.Select(name => (string)name) : ((string)token).Split(',');
            return names.Select(name => Enum.TryParse<ProjectManagmentTypeEnum>(name?.Trim(), true, out var type) && Enum.IsDefined(type)
                ? type.ToString()
                : throw new ArgumentException($"unknown list {name}")).ToArray();
        }

        private async Task Current<T>(Func<T, Task> action) where T : class
        {
            if (Mvx.IoCProvider.Resolve<ICurrentObjectsService>().CurrentViewModel is T viewModel)
            {
                await action(viewModel);
                return;
            }

            LannorelLogger.Instance.Error($"JS bridge: no {typeof(T).Name} screen is shown");
            await engine.PushToUI(JSBridgeContainer.BedRequest);
        }
    }
}
