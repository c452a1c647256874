/* Stand-in for the Windows user32 calls the program makes, for Mono's own Windows Forms.
 * FindWindow looks through the windows Mono's forms have created (System.Windows.Forms.Hwnd's
 * table) for a top-level form of this process with the given caption, shown or not; PostMessage
 * queues the message to that window through Mono's XplatUI, so the form's WndProc gets it later
 * on its own thread. Mono's forms have no system menu: SetForegroundWindow, GetSystemMenu and
 * InsertMenu do nothing. It runs inside the Mono process and calls it through the embedding API. */
#include <stdint.h>
#include <string.h>
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/appdomain.h>

static MonoImage *forms_image(void)
{
    MonoAssemblyName *name = mono_assembly_name_new("System.Windows.Forms");
    MonoAssembly *assembly = name ? mono_assembly_loaded(name) : NULL;
    if (name) mono_assembly_name_free(name);
    return assembly ? mono_assembly_get_image(assembly) : NULL;
}

static MonoObject *call(MonoClass *klass, const char *method, int params, MonoObject *target, void **args)
{
    MonoMethod *m = NULL;
    for (MonoClass *k = klass; k && !m; k = mono_class_get_parent(k))
        m = mono_class_get_method_from_name(k, method, params);
    if (!m) return NULL;
    MonoObject *exc = NULL;
    MonoObject *result = mono_runtime_invoke(m, target, args, &exc);
    return exc ? NULL : result;
}

intptr_t FindWindow(const char *className, const char *windowName)
{
    (void)className;
    MonoImage *image = forms_image();
    if (!image || !windowName) return 0;
    MonoDomain *domain = mono_domain_get();
    MonoClass *hwnd = mono_class_from_name(image, "System.Windows.Forms", "Hwnd");
    MonoClass *control = mono_class_from_name(image, "System.Windows.Forms", "Control");
    MonoClass *form = mono_class_from_name(image, "System.Windows.Forms", "Form");
    MonoClassField *field = hwnd ? mono_class_get_field_from_name(hwnd, "windows") : NULL;
    if (!field || !control || !form) return 0;
    MonoObject *table = NULL;
    mono_field_static_get_value(mono_class_vtable(domain, hwnd), field, &table);
    if (!table) return 0;
    MonoClass *tableClass = mono_object_get_class(table);
    MonoObject *keys = call(tableClass, "get_Keys", 0, table, NULL);
    MonoObject *count = keys ? call(mono_object_get_class(keys), "get_Count", 0, keys, NULL) : NULL;
    if (!count) return 0;
    int n = *(int *)mono_object_unbox(count);
    MonoArray *array = mono_array_new(domain, mono_get_object_class(), n);
    int start = 0;
    void *copyArgs[2] = { array, &start };
    call(mono_object_get_class(keys), "CopyTo", 2, keys, copyArgs);
    for (int i = 0; i < n; i++) {
        MonoObject *key = mono_array_get(array, MonoObject *, i);
        if (!key) continue;
        intptr_t handle = *(intptr_t *)mono_object_unbox(key);
        void *fromArgs[1] = { &handle };
        MonoObject *c = call(control, "FromHandle", 1, NULL, fromArgs);
        if (!c || !mono_object_isinst(c, form)) continue;
        MonoObject *h = call(control, "get_Handle", 0, c, NULL);
        if (!h || *(intptr_t *)mono_object_unbox(h) != handle) continue;
        MonoObject *parent = call(control, "get_Parent", 0, c, NULL);
        MonoObject *text = call(control, "get_Text", 0, c, NULL);
        if (parent || !text) continue;
        char *caption = mono_string_to_utf8((MonoString *)text);
        int same = strcmp(caption, windowName) == 0;
        mono_free(caption);
        if (same) return handle;
    }
    return 0;
}

int PostMessage(intptr_t hwnd, uint32_t msg, int32_t wParam32, int32_t lParam32)
{
    intptr_t wParam = wParam32, lParam = lParam32;
    MonoImage *image = forms_image();
    MonoClass *xplat = image ? mono_class_from_name(image, "System.Windows.Forms", "XplatUI") : NULL;
    if (!xplat || !hwnd) return 0;
    void *args[4] = { &hwnd, &msg, &wParam, &lParam };
    MonoObject *result = call(xplat, "PostMessage", 4, NULL, args);
    return result && *(MonoBoolean *)mono_object_unbox(result);
}

int SetForegroundWindow(intptr_t hwnd) { (void)hwnd; return 0; }

intptr_t GetSystemMenu(intptr_t hwnd, int revert) { (void)hwnd; (void)revert; return 0; }

int InsertMenu(intptr_t menu, int32_t position, int32_t flags, int32_t id, const char *text)
{
    (void)menu; (void)position; (void)flags; (void)id; (void)text;
    return 0;
}
