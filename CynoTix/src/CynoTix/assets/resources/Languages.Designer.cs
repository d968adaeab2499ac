namespace CynoTix.assets.resources {
    using System;
    
    
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto con Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Languages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Languages() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CynoTix.assets.resources.Languages", typeof(Languages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a A new firmware version is available for the device
        ///..
        /// </summary>
        internal static string a_new_firmware_version_is_available_for_the_device {
            get {
                return ResourceManager.GetString("a_new_firmware_version_is_available_for_the_device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a A new version of the app is available for download.
        ///.
        /// </summary>
        internal static string a_new_version_of_the_app_is_available_for_download {
            get {
                return ResourceManager.GetString("a_new_version_of_the_app_is_available_for_download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Access not permitted
        ///.
        /// </summary>
        internal static string access_not_permitted {
            get {
                return ResourceManager.GetString("access_not_permitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Access permitted
        ///.
        /// </summary>
        internal static string access_permitted {
            get {
                return ResourceManager.GetString("access_permitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred while sending the activation email
        ///.
        /// </summary>
        internal static string activation_sendemail_error {
            get {
                return ResourceManager.GetString("activation_sendemail_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The account activation email will be received shortly
        ///.
        /// </summary>
        internal static string activation_sendemail_ok {
            get {
                return ResourceManager.GetString("activation_sendemail_ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a All data saved within the application will be removed. Confirm?
        ///.
        /// </summary>
        internal static string all_data_saved_within_the_application_will_be_removed_logout {
            get {
                return ResourceManager.GetString("all_data_saved_within_the_application_will_be_removed_logout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a All right! You have been disenrolled from the course
        ///.
        /// </summary>
        internal static string all_right_you_have_been_disenrolled_from_the_course {
            get {
                return ResourceManager.GetString("all_right_you_have_been_disenrolled_from_the_course", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a All right! You are enrolled in the course
        ///.
        /// </summary>
        internal static string all_right_You_have_been_enrolled_in_the_course {
            get {
                return ResourceManager.GetString("all_right!You_have_been_enrolled_in_the_course", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred during activation: please try again later
        ///.
        /// </summary>
        internal static string an_error_occurred_during_activation {
            get {
                return ResourceManager.GetString("an_error_occurred_during activation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred during registration: please try again later
        ///.
        /// </summary>
        internal static string an_error_occurred_during_registration {
            get {
                return ResourceManager.GetString("an_error_occurred_during_registration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred while resetting the password
        ///.
        /// </summary>
        internal static string an_error_occurred_while_resetting_the_password {
            get {
                return ResourceManager.GetString("an_error_occurred_while_resetting_the_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred while sending the activation email
        ///.
        /// </summary>
        internal static string an_error_occurred_while_sending_the_activation_email {
            get {
                return ResourceManager.GetString("an_error_occurred_while_sending_the_activation_email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred while sending the token
        ///.
        /// </summary>
        internal static string an_error_occurred_while_sending_the_token {
            get {
                return ResourceManager.GetString("an_error_occurred_while_sending_the_token", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred while starting the application 
        ///.
        /// </summary>
        internal static string an_error_occurred_while_starting_the_application_ {
            get {
                return ResourceManager.GetString("an_error_occurred_while_starting_the_application ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An internet connection is required to set up the app
        ///.
        /// </summary>
        internal static string an_internet_connection_is_required_to_set_up_the_app {
            get {
                return ResourceManager.GetString("an_internet_connection_is_required_to_set_up_the_app", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Choose language
        ///.
        /// </summary>
        internal static string appsettings_language {
            get {
                return ResourceManager.GetString("appsettings_language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select the application language
        ///.
        /// </summary>
        internal static string appsettings_title {
            get {
                return ResourceManager.GetString("appsettings_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Attention
        ///.
        /// </summary>
        internal static string attention {
            get {
                return ResourceManager.GetString("attention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Please enable a Bluetooth Low Energy - BLE - connection for the app to function correctly. After enabling BLE restart the app
        ///.
        /// </summary>
        internal static string BLE_required {
            get {
                return ResourceManager.GetString("BLE_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Bluetooth error
        ///.
        /// </summary>
        internal static string bluetooth_error {
            get {
                return ResourceManager.GetString("bluetooth_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Camera access required
        ///.
        /// </summary>
        internal static string camera_required {
            get {
                return ResourceManager.GetString("camera_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Method not allowed
        ///.
        /// </summary>
        internal static string CloudRequest_method_non_allowed {
            get {
                return ResourceManager.GetString("CloudRequest_method_non_allowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unsuccess return code for url
        ///.
        /// </summary>
        internal static string CloudRequest_unsuccess_return_code_for_url_ {
            get {
                return ResourceManager.GetString("CloudRequest_unsuccess_return_code_for_url_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Connection to the central failure
        ///.
        /// </summary>
        internal static string connection_error {
            get {
                return ResourceManager.GetString("connection_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to download the contract
        ///.
        /// </summary>
        internal static string contract_download_error {
            get {
                return ResourceManager.GetString("contract_download_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device engaged in another operation
        ///.
        /// </summary>
        internal static string device_busy {
            get {
                return ResourceManager.GetString("device_busy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to connect to the device
        ///.
        /// </summary>
        internal static string device_connection_error {
            get {
                return ResourceManager.GetString("device_connection_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device deleted
        ///.
        /// </summary>
        internal static string device_deleted {
            get {
                return ResourceManager.GetString("device_deleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error deleting device - check that the system is not in measurement or synchronization phase
        ///.
        /// </summary>
        internal static string device_deletion_error_check_that_the_device_is_not_measuring_or_synchronizing {
            get {
                return ResourceManager.GetString("device_deletion_error_check_that_the_device_is_not_measuring_or_synchronizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device engaged in another operation
        ///.
        /// </summary>
        internal static string device_engaged_in_another_operation {
            get {
                return ResourceManager.GetString("device_engaged_in_another_operation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device id or firmware id not set
        ///.
        /// </summary>
        internal static string device_id_or_firmware_id_not_set {
            get {
                return ResourceManager.GetString("device_id_or_firmware_id_not_set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device not connected
        ///.
        /// </summary>
        internal static string device_not_connected {
            get {
                return ResourceManager.GetString("device_not_connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device not connected or feature not found
        ///.
        /// </summary>
        internal static string device_not_connected_or_feature_not_found {
            get {
                return ResourceManager.GetString("device_not_connected_or_feature_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device not detected
        ///.
        /// </summary>
        internal static string device_not_detected {
            get {
                return ResourceManager.GetString("device_not_detected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device not found in range
        ///.
        /// </summary>
        internal static string device_not_found_in_range {
            get {
                return ResourceManager.GetString("device_not_found_in_range", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device not supported
        ///.
        /// </summary>
        internal static string device_not_supported {
            get {
                return ResourceManager.GetString("device_not_supported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device not upgradable
        ///.
        /// </summary>
        internal static string device_not_upgradable {
            get {
                return ResourceManager.GetString("device_not_upgradable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device reset
        ///.
        /// </summary>
        internal static string device_reset {
            get {
                return ResourceManager.GetString("device_reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error resetting device - check that the system is not in measurement or synchronization phase
        ///.
        /// </summary>
        internal static string device_reset_error_check_that_the_device_is_not_measuring_or_synchronizing {
            get {
                return ResourceManager.GetString("device_reset_error_check_that_the_device_is_not_measuring_or_synchronizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device memory of saved measurements emptied
        ///.
        /// </summary>
        internal static string device_storage_emptied {
            get {
                return ResourceManager.GetString("device_storage_emptied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device type not supported
        ///.
        /// </summary>
        internal static string device_type_not_supported {
            get {
                return ResourceManager.GetString("device_type_not_supported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select the device model to associate a new device
        ///.
        /// </summary>
        internal static string devicechooser_subtitle {
            get {
                return ResourceManager.GetString("devicechooser_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device choice
        ///.
        /// </summary>
        internal static string devicechooser_title {
            get {
                return ResourceManager.GetString("devicechooser_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a START
        ///.
        /// </summary>
        internal static string devicessearch_scan_False {
            get {
                return ResourceManager.GetString("devicessearch_scan_False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a STOP
        ///.
        /// </summary>
        internal static string devicessearch_scan_True {
            get {
                return ResourceManager.GetString("devicessearch_scan_True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Press SEARCH and then place the device close to the phone to associate it.
        ///.
        /// </summary>
        internal static string devicessearch_subtitle {
            get {
                return ResourceManager.GetString("devicessearch_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Search for devices
        ///.
        /// </summary>
        internal static string devicessearch_title {
            get {
                return ResourceManager.GetString("devicessearch_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Do you confirm the enrollment in the course?.
        /// </summary>
        internal static string do_you_confirm_enrollment_in_the_course_ {
            get {
                return ResourceManager.GetString("do_you_confirm_enrollment_in_the_course?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Do you confirm the course disenrollment?
        ///.
        /// </summary>
        internal static string do_you_confirm_the_course_disenrollment {
            get {
                return ResourceManager.GetString("do_you_confirm_the_course_disenrollment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Do you confirm the deletion of the note?
        ///.
        /// </summary>
        internal static string do_you_confirm_the_deletion_of_the_note {
            get {
                return ResourceManager.GetString("do_you_confirm_the_deletion_of_the_note", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Do you confirm the deletion of the reminder?
        ///.
        /// </summary>
        internal static string do_you_confirm_the_deletion_of_the_reminder {
            get {
                return ResourceManager.GetString("do_you_confirm_the_deletion_of_the_reminder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Do you confirm the elimination of the scheduled measure?
        ///.
        /// </summary>
        internal static string do_you_confirm_the_elimination_of_the_scheduled_measure {
            get {
                return ResourceManager.GetString("do_you_confirm_the_elimination_of_the_scheduled_measure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Do you want to upgrade the firmware?
        ///.
        /// </summary>
        internal static string do_you_want_to_upgrade_the_firmware {
            get {
                return ResourceManager.GetString("do_you_want_to_upgrade_the_firmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Doctor not set 
        ///.
        /// </summary>
        internal static string doctor_not_set_ {
            get {
                return ResourceManager.GetString("doctor_not_set ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Upload
        ///.
        /// </summary>
        internal static string documents_add {
            get {
                return ResourceManager.GetString("documents_add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Documents
        ///.
        /// </summary>
        internal static string documents_title {
            get {
                return ResourceManager.GetString("documents_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a E-mail address not verified: click on the link in the e-mail we sent you to activate your registration
        ///.
        /// </summary>
        internal static string email_address_not_verified_click_on_the_link_we_emailed_you_to_activate_your_registration {
            get {
                return ResourceManager.GetString("email_address_not_verified_click_on_the_link_we_emailed_you_to_activate_your_registration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Email and password fields cannot be blank
        ///.
        /// </summary>
        internal static string email_and_password_fields_cannot_be_blank {
            get {
                return ResourceManager.GetString("email_and_password_fields_cannot_be_blank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Emergency number not set: set the emergency number to make the video call
        ///.
        /// </summary>
        internal static string emergency_number_not_set_set_the_emergency_number_to_make_the_video_call {
            get {
                return ResourceManager.GetString("emergency_number_not_set_set_the_emergency_number_to_make_the_video_call", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Field not filled in
        ///.
        /// </summary>
        internal static string EmptyField {
            get {
                return ResourceManager.GetString("EmptyField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error
        ///.
        /// </summary>
        internal static string error {
            get {
                return ResourceManager.GetString("error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during control
        ///.
        /// </summary>
        internal static string error_during_control {
            get {
                return ResourceManager.GetString("error_during_control", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during operation - check that the system is not in measurement or synchronization phase
        ///.
        /// </summary>
        internal static string error_during_operation_check_that_the_device_is_not_measuring_or_synchronizing {
            get {
                return ResourceManager.GetString("error_during_operation_check_that_the_device_is_not_measuring_or_synchronizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during synchronization
        ///.
        /// </summary>
        internal static string error_during_synchronization {
            get {
                return ResourceManager.GetString("error_during_synchronization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during update
        ///.
        /// </summary>
        internal static string error_during_update {
            get {
                return ResourceManager.GetString("error_during_update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error in the login phase
        ///.
        /// </summary>
        internal static string error_in_the_login_phase {
            get {
                return ResourceManager.GetString("error_in_the_login_phase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error requesting measures to device
        ///.
        /// </summary>
        internal static string error_requesting_measurements_to_device {
            get {
                return ResourceManager.GetString("error_requesting_measurements_to_device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error requesting sessions to device
        ///.
        /// </summary>
        internal static string error_requesting_sessions_to_device {
            get {
                return ResourceManager.GetString("error_requesting_sessions_to_device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during sending of an email for the activation
        ///.
        /// </summary>
        internal static string error_sending_email_activation {
            get {
                return ResourceManager.GetString("error_sending_email_activation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error sending files
        ///.
        /// </summary>
        internal static string error_sending_files {
            get {
                return ResourceManager.GetString("error_sending_files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error while adding device
        ///.
        /// </summary>
        internal static string error_while_adding_device {
            get {
                return ResourceManager.GetString("error_while_adding_device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Failure during download from central
        ///.
        /// </summary>
        internal static string error_while_downloading {
            get {
                return ResourceManager.GetString("error_while_downloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error while downloading measurements
        ///.
        /// </summary>
        internal static string error_while_downloading_measurements {
            get {
                return ResourceManager.GetString("error_while_downloading_measurements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error while opening the page
        ///.
        /// </summary>
        internal static string error_while_opening_the_page {
            get {
                return ResourceManager.GetString("error_while_opening_the_page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during save
        ///.
        /// </summary>
        internal static string error_while_saving {
            get {
                return ResourceManager.GetString("error_while_saving", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error while sending self check
        ///.
        /// </summary>
        internal static string error_while_sending_health_statement {
            get {
                return ResourceManager.GetString("error_while_sending_health_statement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during sending of an SMS to invite the user
        ///.
        /// </summary>
        internal static string error_while_sending_SMS_code {
            get {
                return ResourceManager.GetString("error_while_sending_SMS_code", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a exists in the database
        ///.
        /// </summary>
        internal static string exists_in_the_database {
            get {
                return ResourceManager.GetString("exists_in_the_database", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error download file
        ///.
        /// </summary>
        internal static string file_download_error {
            get {
                return ResourceManager.GetString("file_download_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Firmware Update
        ///.
        /// </summary>
        internal static string firmware_update {
            get {
                return ResourceManager.GetString("firmware_update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An unknown error has occurred. Please contact support
        ///.
        /// </summary>
        internal static string generic_error {
            get {
                return ResourceManager.GetString("generic_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Please enable a location service connection - geolocation - for the app to function correctly. After enabling Geolocation restart the app
        ///.
        /// </summary>
        internal static string geolocation_required {
            get {
                return ResourceManager.GetString("geolocation_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Health statement sent correctly
        ///.
        /// </summary>
        internal static string health_statement_sent_correctly {
            get {
                return ResourceManager.GetString("health_statement_sent_correctly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a In order to be able to take photos, you must provide permissions to use the camera
        ///.
        /// </summary>
        internal static string in_order_to_be_able_to_take_photos_you_must_provide_permissions_to_use_the_camera {
            get {
                return ResourceManager.GetString("in_order_to_be_able_to_take_photos_you_must_provide_permissions_to_use_the_camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a In order to use the following functionality you must authorize the required permissions
        ///.
        /// </summary>
        internal static string in_order_to_use_the_following_functionality_you_must_authorize_the_required_permissions {
            get {
                return ResourceManager.GetString("in_order_to_use_the_following_functionality_you_must_authorize_the_required_permissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Incorrect email or password
        ///.
        /// </summary>
        internal static string incorrect_email_or_password {
            get {
                return ResourceManager.GetString("incorrect_email_or_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Incorrect icon size
        ///.
        /// </summary>
        internal static string incorrect_icon_size {
            get {
                return ResourceManager.GetString("incorrect_icon_size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Insert your green pass: this will be recorded and communicated to the company's DPO only in the event of a swab In the event of a positive swab, it will be used by the manager to monitor possible contacts
        ///.
        /// </summary>
        internal static string insert_green_pass {
            get {
                return ResourceManager.GetString("insert_green_pass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Invalid command
        ///.
        /// </summary>
        internal static string invalid_command {
            get {
                return ResourceManager.GetString("invalid_command", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Invalid contract code
        ///.
        /// </summary>
        internal static string invalid_contract_code {
            get {
                return ResourceManager.GetString("invalid_contract_code", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Invalid qr code
        ///.
        /// </summary>
        internal static string invalid_qrcode {
            get {
                return ResourceManager.GetString("invalid_qrcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a It is necessary to provide permissions to use the camera
        ///.
        /// </summary>
        internal static string it_is_necessary_to_provide_permissions_to_use_the_camera {
            get {
                return ResourceManager.GetString("it_is_necessary_to_provide_permissions_to_use_the_camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a English
        ///.
        /// </summary>
        internal static string language_en {
            get {
                return ResourceManager.GetString("language_en", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a French
        ///.
        /// </summary>
        internal static string language_fr {
            get {
                return ResourceManager.GetString("language_fr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Italian
        ///.
        /// </summary>
        internal static string language_it {
            get {
                return ResourceManager.GetString("language_it", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The session has not been started yet
        ///.
        /// </summary>
        internal static string listener_session_not_started {
            get {
                return ResourceManager.GetString("listener_session_not_started", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Login
        ///.
        /// </summary>
        internal static string login {
            get {
                return ResourceManager.GetString("login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Low battery
        ///.
        /// </summary>
        internal static string low_battery {
            get {
                return ResourceManager.GetString("low_battery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a MEASURES 
        ///.
        /// </summary>
        internal static string main_measuring_False {
            get {
                return ResourceManager.GetString("main_measuring_False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a MEASUREMENT 
        ///.
        /// </summary>
        internal static string main_measuring_True {
            get {
                return ResourceManager.GetString("main_measuring_True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a SEARCH 
        ///.
        /// </summary>
        internal static string main_scan_False {
            get {
                return ResourceManager.GetString("main_scan_False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a SEARCHING 
        ///.
        /// </summary>
        internal static string main_scan_True {
            get {
                return ResourceManager.GetString("main_scan_True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a SYNC 
        ///.
        /// </summary>
        internal static string main_sync_False {
            get {
                return ResourceManager.GetString("main_sync_False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a SYNCING... 
        ///.
        /// </summary>
        internal static string main_sync_True {
            get {
                return ResourceManager.GetString("main_sync_True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a HOME
        ///.
        /// </summary>
        internal static string main_title {
            get {
                return ResourceManager.GetString("main_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Enter the necessary data to take a new measurement
        ///.
        /// </summary>
        internal static string manual_measure_subtitle {
            get {
                return ResourceManager.GetString("manual_measure_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Manual measurement
        ///.
        /// </summary>
        internal static string manual_measure_title {
            get {
                return ResourceManager.GetString("manual_measure_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a TAKE MEASUREMENT
        ///.
        /// </summary>
        internal static string measures_newmeasure_False {
            get {
                return ResourceManager.GetString("measures_newmeasure_False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a STOP MEASUREMENT
        ///.
        /// </summary>
        internal static string measures_newmeasure_True {
            get {
                return ResourceManager.GetString("measures_newmeasure_True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a DAY
        ///.
        /// </summary>
        internal static string measures_range_day {
            get {
                return ResourceManager.GetString("measures_range_day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a MONTH
        ///.
        /// </summary>
        internal static string measures_range_month {
            get {
                return ResourceManager.GetString("measures_range_month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a WEEK
        ///.
        /// </summary>
        internal static string measures_range_week {
            get {
                return ResourceManager.GetString("measures_range_week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Below the survey results.
        ///.
        /// </summary>
        internal static string measures_subtitle {
            get {
                return ResourceManager.GetString("measures_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Measures
        ///.
        /// </summary>
        internal static string measures_title {
            get {
                return ResourceManager.GetString("measures_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sleep Apnea
        ///.
        /// </summary>
        internal static string measures_title_apnee {
            get {
                return ResourceManager.GetString("measures_title_apnee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Blood pressure
        ///.
        /// </summary>
        internal static string measures_title_bloodpressure {
            get {
                return ResourceManager.GetString("measures_title_bloodpressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Calories
        ///.
        /// </summary>
        internal static string measures_title_calories {
            get {
                return ResourceManager.GetString("measures_title_calories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Diastolic pressure
        ///.
        /// </summary>
        internal static string measures_title_diastolicpressure {
            get {
                return ResourceManager.GetString("measures_title_diastolicpressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Distance
        ///.
        /// </summary>
        internal static string measures_title_distance {
            get {
                return ResourceManager.GetString("measures_title_distance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Glyceamia
        ///.
        /// </summary>
        internal static string measures_title_glycemia {
            get {
                return ResourceManager.GetString("measures_title_glycemia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Heart rate
        ///.
        /// </summary>
        internal static string measures_title_heartrate {
            get {
                return ResourceManager.GetString("measures_title_heartrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a HRV
        ///.
        /// </summary>
        internal static string measures_title_hrv {
            get {
                return ResourceManager.GetString("measures_title_hrv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Hydration
        ///.
        /// </summary>
        internal static string measures_title_hydration {
            get {
                return ResourceManager.GetString("measures_title_hydration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Saturation
        ///.
        /// </summary>
        internal static string measures_title_saturation {
            get {
                return ResourceManager.GetString("measures_title_saturation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sleep
        ///.
        /// </summary>
        internal static string measures_title_sleep {
            get {
                return ResourceManager.GetString("measures_title_sleep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Steps
        ///.
        /// </summary>
        internal static string measures_title_steps {
            get {
                return ResourceManager.GetString("measures_title_steps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Systolic pressure
        ///.
        /// </summary>
        internal static string measures_title_systolicpressure {
            get {
                return ResourceManager.GetString("measures_title_systolicpressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Body temperature
        ///.
        /// </summary>
        internal static string measures_title_temperature {
            get {
                return ResourceManager.GetString("measures_title_temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mmHg
        ///.
        /// </summary>
        internal static string measures_unit_bloodpressure {
            get {
                return ResourceManager.GetString("measures_unit_bloodpressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a bpm
        ///.
        /// </summary>
        internal static string measures_unit_heartrate {
            get {
                return ResourceManager.GetString("measures_unit_heartrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a %
        ///.
        /// </summary>
        internal static string measures_unit_saturation {
            get {
                return ResourceManager.GetString("measures_unit_saturation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a passi
        ///.
        /// </summary>
        internal static string measures_unit_steps {
            get {
                return ResourceManager.GetString("measures_unit_steps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a °C
        ///.
        /// </summary>
        internal static string measures_unit_temperature {
            get {
                return ResourceManager.GetString("measures_unit_temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Microphone access required
        ///.
        /// </summary>
        internal static string microphone_required {
            get {
                return ResourceManager.GetString("microphone_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a More than one table by the name of
        ///.
        /// </summary>
        internal static string more_than_one_table_by_the_name_of {
            get {
                return ResourceManager.GetString("more_than_one_table_by_the_name_of", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Contacts and insurances
        ///.
        /// </summary>
        internal static string mpassport_group_contactsInsurances {
            get {
                return ResourceManager.GetString("mpassport_group_contactsInsurances", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Diseases
        ///.
        /// </summary>
        internal static string mpassport_group_diseases {
            get {
                return ResourceManager.GetString("mpassport_group_diseases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Personal situation
        ///.
        /// </summary>
        internal static string mpassport_group_personalSituation {
            get {
                return ResourceManager.GetString("mpassport_group_personalSituation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Therapies
        ///.
        /// </summary>
        internal static string mpassport_group_therapies {
            get {
                return ResourceManager.GetString("mpassport_group_therapies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Allergies
        ///.
        /// </summary>
        internal static string mpassport_ticket_allergies {
            get {
                return ResourceManager.GetString("mpassport_ticket_allergies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Basic vaccinations
        ///.
        /// </summary>
        internal static string mpassport_ticket_basicVaccinations {
            get {
                return ResourceManager.GetString("mpassport_ticket_basicVaccinations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Blood groups and antibodies
        ///.
        /// </summary>
        internal static string mpassport_ticket_bloodGroup {
            get {
                return ResourceManager.GetString("mpassport_ticket_bloodGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Cardiovascular diseases
        ///.
        /// </summary>
        internal static string mpassport_ticket_cardiovascularProblems {
            get {
                return ResourceManager.GetString("mpassport_ticket_cardiovascularProblems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Vaccinations done
        ///.
        /// </summary>
        internal static string mpassport_ticket_doneVaccinations {
            get {
                return ResourceManager.GetString("mpassport_ticket_doneVaccinations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Emergency
        ///.
        /// </summary>
        internal static string mpassport_ticket_emergencyPerson {
            get {
                return ResourceManager.GetString("mpassport_ticket_emergencyPerson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Genetic diseases
        ///.
        /// </summary>
        internal static string mpassport_ticket_geneticDiseases {
            get {
                return ResourceManager.GetString("mpassport_ticket_geneticDiseases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Infective diseases
        ///.
        /// </summary>
        internal static string mpassport_ticket_infectiousDiseases {
            get {
                return ResourceManager.GetString("mpassport_ticket_infectiousDiseases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Insurance policies
        ///.
        /// </summary>
        internal static string mpassport_ticket_insurancePolicies {
            get {
                return ResourceManager.GetString("mpassport_ticket_insurancePolicies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Lung diseases
        ///.
        /// </summary>
        internal static string mpassport_ticket_lungDiseases {
            get {
                return ResourceManager.GetString("mpassport_ticket_lungDiseases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Metabolic diseases
        ///.
        /// </summary>
        internal static string mpassport_ticket_metabolicDiseases {
            get {
                return ResourceManager.GetString("mpassport_ticket_metabolicDiseases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Pregnancy condition
        ///.
        /// </summary>
        internal static string mpassport_ticket_pregnancy {
            get {
                return ResourceManager.GetString("mpassport_ticket_pregnancy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Therapies
        ///.
        /// </summary>
        internal static string mpassport_ticket_therapiesInPlace {
            get {
                return ResourceManager.GetString("mpassport_ticket_therapiesInPlace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Next
        ///.
        /// </summary>
        internal static string next {
            get {
                return ResourceManager.GetString("next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No
        ///.
        /// </summary>
        internal static string no {
            get {
                return ResourceManager.GetString("no", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No action associated with the command
        ///.
        /// </summary>
        internal static string no_action_associated_with_the_command {
            get {
                return ResourceManager.GetString("no_action_associated_with_the_command", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No associated device to access this section: first associate a device
        ///.
        /// </summary>
        internal static string no_associated_device_to_access_this_section_first_associate_a_device {
            get {
                return ResourceManager.GetString("no_associated_device_to_access_this_section_first_associate_a_device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No device associated for performing calibration
        ///.
        /// </summary>
        internal static string no_associated_device_to_perform_calibration {
            get {
                return ResourceManager.GetString("no_associated_device_to_perform_calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No devices associated to perform the measurement
        ///.
        /// </summary>
        internal static string no_associated_device_to_take_the_measurement {
            get {
                return ResourceManager.GetString("no_associated_device_to_take_the_measurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No files to send
        ///.
        /// </summary>
        internal static string no_files_to_send {
            get {
                return ResourceManager.GetString("no_files_to_send", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No stored measurements detected
        ///.
        /// </summary>
        internal static string no_measurements_detected {
            get {
                return ResourceManager.GetString("no_measurements_detected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No packages with associated lessons for the user
        ///.
        /// </summary>
        internal static string no_packages_with_lessons_available_for_the_user {
            get {
                return ResourceManager.GetString("no_packages_with_lessons_available_for_the_user", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No shop available
        ///.
        /// </summary>
        internal static string no_shop_available {
            get {
                return ResourceManager.GetString("no_shop_available", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Not connected
        ///.
        /// </summary>
        internal static string not_connected {
            get {
                return ResourceManager.GetString("not_connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Not registered
        ///.
        /// </summary>
        internal static string not_registered {
            get {
                return ResourceManager.GetString("not_registered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile OK.
        /// </summary>
        internal static string ok {
            get {
                return ResourceManager.GetString("ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a One or more parameters are null or empty
        ///.
        /// </summary>
        internal static string one_or_more_parameters_are_null_or_empty {
            get {
                return ResourceManager.GetString("one_or_more_parameters_are_null_or_empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Operation cancelled
        ///.
        /// </summary>
        internal static string operation_cancelled_error {
            get {
                return ResourceManager.GetString("operation_cancelled_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred while resetting the password.
        ///.
        /// </summary>
        internal static string password_reset_sendemail_error {
            get {
                return ResourceManager.GetString("password_reset_sendemail_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The password reset steps will be sent to you shortly.
        ///.
        /// </summary>
        internal static string password_reset_sendemail_ok {
            get {
                return ResourceManager.GetString("password_reset_sendemail_ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Primary care doctor not set: set your primary care doctor to make the video call
        ///.
        /// </summary>
        internal static string primary_care_doctor_not_set_set_your_primary_care_doctor_to_make_the_video_call {
            get {
                return ResourceManager.GetString("primary_care_doctor_not_set_set_your_primary_care_doctor_to_make_the_video_call", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to download privacy info
        ///.
        /// </summary>
        internal static string privacy_download_error {
            get {
                return ResourceManager.GetString("privacy_download_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Check your Internet connection
        ///.
        /// </summary>
        internal static string privacy_error_text {
            get {
                return ResourceManager.GetString("privacy_error_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Privacy Error
        ///.
        /// </summary>
        internal static string privacy_error_title {
            get {
                return ResourceManager.GetString("privacy_error_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a More info
        ///.
        /// </summary>
        internal static string privacy_policy_link {
            get {
                return ResourceManager.GetString("privacy_policy_link", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile all'indirizzo della privacy policy.
        /// </summary>
        internal static string privacy_policy_target {
            get {
                return ResourceManager.GetString("privacy_policy_target", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a I have read and I consent to the processing of my personal data collected of the manufacturer in the privacy policy (point 4.2). The manufacturer informs that the provision of such data is optional. However, in the absence of the consent indicated above, this application will not be able to provide the services that require the processing of data as the manufacturer will not be able to process information about the detection of its health and related information, as well as that concerning the location. Furthermore, the manufacturer informs that it will not communicate or disclose these data to any third party.
        ///.
        /// </summary>
        internal static string privacy_policy_text {
            get {
                return ResourceManager.GetString("privacy_policy_text", resourceCulture);
            }
        }
        
        internal static string privacy_subtitle {
            get {
                return ResourceManager.GetString("privacy_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The manufacturer respects the privacy of all the users of its services and safeguards their personal data and sensitive data. [stringa troncata]
        /// </summary>
        internal static string privacy_text_communication {
            get {
                return ResourceManager.GetString("privacy_text_communication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a User documents will not be uploaded on central servers. If you change tablet or delete the app, you will lose this data . You can keep the data on your device by making regular backups.
        /// </summary>
        internal static string privacy_text_files {
            get {
                return ResourceManager.GetString("privacy_text_files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Main purpose: sanitary or medical obligations/contract execution
        ///Legal basis: compliance with legal obligations/contract execution
        ///
        ///Main purpose: archiving, scientific research or statistical purposes
        ///Legal basis: public interest for scientific or statistical research purposes or archiving
        ///
        ///Main purpose: legal obligations
        ///Legal basis: compliance with regulatory / legal obligations
        ///
        ///Main purpose: legal obligations
        ///Legal basis: compliance with regulatory / legal obligations
        ///
        ///Main purpose: Service: legal defense
        ///Legal basis: service.
        /// </summary>
        internal static string privacy_text_legal {
            get {
                return ResourceManager.GetString("privacy_text_legal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Tracking of users who choose to activate this service to track their runs and geolocate their cycling activities, these data will not be communicated. If the user chooses to linked the CynoTix application with enabled activities favor with other apps, such as run tracker, those applications can track these data.
        ///
        ///GPS data is used only with respect to the above, under no circumstances the manufacturer dfferentially isolates and tracks the user's location, for example to build profiles. This service is only provided in unambiguous terms and without on-going sensitive personal data.
        /// </summary>
        internal static string privacy_text_location {
            get {
                return ResourceManager.GetString("privacy_text_location", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The manufacturer's services allow surveillance and data history with regard to the detected parameters. These services are useful for the detection and early warning of possible chronic pathologies and it is essential for the good outcome of possible therapies.
        /// </summary>
        internal static string privacy_text_measuresarchive {
            get {
                return ResourceManager.GetString("privacy_text_measuresarchive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The manufacturer provides a service for viewing data measured in real time and identifies critical threshold values and sends alerts. In case of warnings from the system to the user, the user can inform two contacts that will be automatically called in case of no response indicating the critical situation. This service is useful especially in cases of chronic devices or for the elderly or sick. The legal basis for the processing is the fulfillment of regulatory or legal obligations. The service is provided directly by the device manufacturer.
        /// </summary>
        internal static string privacy_text_measuresrealtime {
            get {
                return ResourceManager.GetString("privacy_text_measuresrealtime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Privacy notice
        ///.
        /// </summary>
        internal static string privacy_title {
            get {
                return ResourceManager.GetString("privacy_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error enabling proximity. Check that the system is not in measurement or synchronization phase
        ///.
        /// </summary>
        internal static string proximity_enable_error_check_that_the_device_is_not_measuring_or_synchronizing {
            get {
                return ResourceManager.GetString("proximity_enable_error_check_that_the_device_is_not_measuring_or_synchronizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Proximity  activated
        ///.
        /// </summary>
        internal static string proximity_enabled {
            get {
                return ResourceManager.GetString("proximity_enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error from central server
        ///.
        /// </summary>
        internal static string remote_error {
            get {
                return ResourceManager.GetString("remote_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Request in progress
        ///.
        /// </summary>
        internal static string request_in_progress {
            get {
                return ResourceManager.GetString("request_in_progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Result
        ///.
        /// </summary>
        internal static string result {
            get {
                return ResourceManager.GetString("result", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error during save
        ///.
        /// </summary>
        internal static string saving_error {
            get {
                return ResourceManager.GetString("saving_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Connection not started
        ///.
        /// </summary>
        internal static string scan_not_started {
            get {
                return ResourceManager.GetString("scan_not_started", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Add
        ///.
        /// </summary>
        internal static string scheduled_measure_add {
            get {
                return ResourceManager.GetString("scheduled_measure_add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Send
        ///.
        /// </summary>
        internal static string send_mail_prescription {
            get {
                return ResourceManager.GetString("send_mail_prescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sending files...
        ///.
        /// </summary>
        internal static string sending_files {
            get {
                return ResourceManager.GetString("sending_files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a files sent
        ///.
        /// </summary>
        internal static string sending_files_completed {
            get {
                return ResourceManager.GetString("sending_files_completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sending request to central... 
        ///.
        /// </summary>
        internal static string sending_request_to_central_in_progress_ {
            get {
                return ResourceManager.GetString("sending_request_to_central_in_progress.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Service not found
        ///.
        /// </summary>
        internal static string service_not_found {
            get {
                return ResourceManager.GetString("service_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Login mode
        ///.
        /// </summary>
        internal static string services_title_access {
            get {
                return ResourceManager.GetString("services_title_access", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Activity calendar
        ///.
        /// </summary>
        internal static string services_title_activities {
            get {
                return ResourceManager.GetString("services_title_activities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Affiliations
        ///.
        /// </summary>
        internal static string services_title_affiliations {
            get {
                return ResourceManager.GetString("services_title_affiliations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Badges
        ///.
        /// </summary>
        internal static string services_title_badges {
            get {
                return ResourceManager.GetString("services_title_badges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Calendar
        ///.
        /// </summary>
        internal static string services_title_calendar {
            get {
                return ResourceManager.GetString("services_title_calendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Certifcates
        ///.
        /// </summary>
        internal static string services_title_certificates {
            get {
                return ResourceManager.GetString("services_title_certificates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Courses
        ///.
        /// </summary>
        internal static string services_title_courses {
            get {
                return ResourceManager.GetString("services_title_courses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Expiring soon
        ///.
        /// </summary>
        internal static string services_title_deadlines {
            get {
                return ResourceManager.GetString("services_title_deadlines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device
        ///.
        /// </summary>
        internal static string services_title_device {
            get {
                return ResourceManager.GetString("services_title_device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Documents
        ///.
        /// </summary>
        internal static string services_title_documents {
            get {
                return ResourceManager.GetString("services_title_documents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Ecg
        ///.
        /// </summary>
        internal static string services_title_ecg {
            get {
                return ResourceManager.GetString("services_title_ecg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Ecommerce
        ///.
        /// </summary>
        internal static string services_title_ecommerce {
            get {
                return ResourceManager.GetString("services_title_ecommerce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Payment monitoring
        ///.
        /// </summary>
        internal static string services_title_estratto_conto {
            get {
                return ResourceManager.GetString("services_title_estratto_conto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Pharmacies
        ///.
        /// </summary>
        internal static string services_title_farmacies {
            get {
                return ResourceManager.GetString("services_title_farmacies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Lessons
        ///.
        /// </summary>
        internal static string services_title_lessons {
            get {
                return ResourceManager.GetString("services_title_lessons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Measurements
        ///.
        /// </summary>
        internal static string services_title_measures {
            get {
                return ResourceManager.GetString("services_title_measures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Detailed measurements
        ///.
        /// </summary>
        internal static string services_title_measures_detail {
            get {
                return ResourceManager.GetString("services_title_measures_detail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Medical passport
        ///.
        /// </summary>
        internal static string services_title_medic_passport {
            get {
                return ResourceManager.GetString("services_title_medic_passport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a News
        ///.
        /// </summary>
        internal static string services_title_news {
            get {
                return ResourceManager.GetString("services_title_news", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a NFC Readings
        ///.
        /// </summary>
        internal static string services_title_nfc {
            get {
                return ResourceManager.GetString("services_title_nfc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Notes
        ///.
        /// </summary>
        internal static string services_title_notes {
            get {
                return ResourceManager.GetString("services_title_notes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Notifications
        ///.
        /// </summary>
        internal static string services_title_notifications {
            get {
                return ResourceManager.GetString("services_title_notifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Pending Operations
        ///.
        /// </summary>
        internal static string services_title_paperworks {
            get {
                return ResourceManager.GetString("services_title_paperworks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Places
        ///.
        /// </summary>
        internal static string services_title_places {
            get {
                return ResourceManager.GetString("services_title_places", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Polls
        ///.
        /// </summary>
        internal static string services_title_poll {
            get {
                return ResourceManager.GetString("services_title_poll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Products
        ///.
        /// </summary>
        internal static string services_title_products {
            get {
                return ResourceManager.GetString("services_title_products", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Proximities
        ///.
        /// </summary>
        internal static string services_title_proximities {
            get {
                return ResourceManager.GetString("services_title_proximities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Remote  Geolocation
        ///.
        /// </summary>
        internal static string services_title_remote_geolocation {
            get {
                return ResourceManager.GetString("services_title_remote_geolocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Remote medicine
        ///.
        /// </summary>
        internal static string services_title_remote_medic {
            get {
                return ResourceManager.GetString("services_title_remote_medic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Remote monitoring
        ///.
        /// </summary>
        internal static string services_title_remote_monitor {
            get {
                return ResourceManager.GetString("services_title_remote_monitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Self check
        ///.
        /// </summary>
        internal static string services_title_self_check {
            get {
                return ResourceManager.GetString("services_title_self_check", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Settings
        ///.
        /// </summary>
        internal static string services_title_settings {
            get {
                return ResourceManager.GetString("services_title_settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Signature
        ///.
        /// </summary>
        internal static string services_title_signature {
            get {
                return ResourceManager.GetString("services_title_signature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Team
        ///.
        /// </summary>
        internal static string services_title_team {
            get {
                return ResourceManager.GetString("services_title_team", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Firmware Upgrade
        ///.
        /// </summary>
        internal static string services_title_warning {
            get {
                return ResourceManager.GetString("services_title_warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select the application login mode
        ///.
        /// </summary>
        internal static string settingsapp_detail_0 {
            get {
                return ResourceManager.GetString("settingsapp_detail_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a User must change password with requests
        ///.
        /// </summary>
        internal static string settingsapp_detail_2 {
            get {
                return ResourceManager.GetString("settingsapp_detail_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Automatic central upload
        ///.
        /// </summary>
        internal static string settingsapp_detail_3 {
            get {
                return ResourceManager.GetString("settingsapp_detail_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Schedule measurements
        ///.
        /// </summary>
        internal static string settingsapp_detail_4 {
            get {
                return ResourceManager.GetString("settingsapp_detail_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Espert mode
        ///.
        /// </summary>
        internal static string settingsapp_detail_5 {
            get {
                return ResourceManager.GetString("settingsapp_detail_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Workout configuration
        ///.
        /// </summary>
        internal static string settingsapp_detail_6 {
            get {
                return ResourceManager.GetString("settingsapp_detail_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Contract configurations
        ///.
        /// </summary>
        internal static string settingsapp_detail_appContract {
            get {
                return ResourceManager.GetString("settingsapp_detail_appContract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Information about the application
        ///.
        /// </summary>
        internal static string settingsapp_detail_appInfo {
            get {
                return ResourceManager.GetString("settingsapp_detail_appInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Method to enter the application and upload the app
        ///.
        /// </summary>
        internal static string settingsapp_detail_appSettings {
            get {
                return ResourceManager.GetString("settingsapp_detail_appSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Information about the application
        ///.
        /// </summary>
        internal static string settingsapp_detail_debugAppInfo {
            get {
                return ResourceManager.GetString("settingsapp_detail_debugAppInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Adversing of the logs that were exchanged between the app and the wearable device
        ///.
        /// </summary>
        internal static string settingsapp_detail_debugBle {
            get {
                return ResourceManager.GetString("settingsapp_detail_debugBle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Viewing the configuration files of the mobile application
        ///.
        /// </summary>
        internal static string settingsapp_detail_debugConfig {
            get {
                return ResourceManager.GetString("settingsapp_detail_debugConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Viewing the logs for application errors
        ///.
        /// </summary>
        internal static string settingsapp_detail_debugErrorLog {
            get {
                return ResourceManager.GetString("settingsapp_detail_debugErrorLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Viewing of all the workouts run with the device configured in espert mode
        ///.
        /// </summary>
        internal static string settingsapp_detail_debugWorkouts {
            get {
                return ResourceManager.GetString("settingsapp_detail_debugWorkouts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete user data saved on mobile devices or temporarily deleted on central servers
        ///.
        /// </summary>
        internal static string settingsapp_detail_deletedata {
            get {
                return ResourceManager.GetString("settingsapp_detail_deletedata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a /assets/gears.png
        ///.
        /// </summary>
        internal static string settingsapp_icon_0 {
            get {
                return ResourceManager.GetString("settingsapp_icon_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a /assets/changekey.png
        ///.
        /// </summary>
        internal static string settingsapp_icon_2 {
            get {
                return ResourceManager.GetString("settingsapp_icon_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a /assets/upload.png
        ///.
        /// </summary>
        internal static string settingsapp_icon_3 {
            get {
                return ResourceManager.GetString("settingsapp_icon_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a /assets/measuresapp.png
        ///.
        /// </summary>
        internal static string settingsapp_icon_4 {
            get {
                return ResourceManager.GetString("settingsapp_icon_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a /assets/info.png
        ///.
        /// </summary>
        internal static string settingsapp_icon_5 {
            get {
                return ResourceManager.GetString("settingsapp_icon_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a /assets/contract-1.png
        ///.
        /// </summary>
        internal static string settingsapp_icon_6 {
            get {
                return ResourceManager.GetString("settingsapp_icon_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select whether to enable scheduling of taking measurements
        ///.
        /// </summary>
        internal static string settingsapp_programmedmeasures_title {
            get {
                return ResourceManager.GetString("settingsapp_programmedmeasures_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select the application settings
        ///.
        /// </summary>
        internal static string settingsapp_subtitle {
            get {
                return ResourceManager.GetString("settingsapp_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Access mode
        ///.
        /// </summary>
        internal static string settingsapp_text_0 {
            get {
                return ResourceManager.GetString("settingsapp_text_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Forcing password change
        ///.
        /// </summary>
        internal static string settingsapp_text_2 {
            get {
                return ResourceManager.GetString("settingsapp_text_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Automotic upload
        ///.
        /// </summary>
        internal static string settingsapp_text_3 {
            get {
                return ResourceManager.GetString("settingsapp_text_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Programmed measurement
        ///.
        /// </summary>
        internal static string settingsapp_text_4 {
            get {
                return ResourceManager.GetString("settingsapp_text_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Expert mode
        ///.
        /// </summary>
        internal static string settingsapp_text_5 {
            get {
                return ResourceManager.GetString("settingsapp_text_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Configur expert workouts
        ///.
        /// </summary>
        internal static string settingsapp_text_6 {
            get {
                return ResourceManager.GetString("settingsapp_text_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Contract information
        ///.
        /// </summary>
        internal static string settingsapp_text_appContract {
            get {
                return ResourceManager.GetString("settingsapp_text_appContract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Application information
        ///.
        /// </summary>
        internal static string settingsapp_text_appInfo {
            get {
                return ResourceManager.GetString("settingsapp_text_appInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Application setting
        ///.
        /// </summary>
        internal static string settingsapp_text_appSettings {
            get {
                return ResourceManager.GetString("settingsapp_text_appSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Application Info
        ///.
        /// </summary>
        internal static string settingsapp_text_debugAppInfo {
            get {
                return ResourceManager.GetString("settingsapp_text_debugAppInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Bluetooth logs
        ///.
        /// </summary>
        internal static string settingsapp_text_debugBle {
            get {
                return ResourceManager.GetString("settingsapp_text_debugBle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a App cofiguration files
        ///.
        /// </summary>
        internal static string settingsapp_text_debugConfig {
            get {
                return ResourceManager.GetString("settingsapp_text_debugConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Application logs
        ///.
        /// </summary>
        internal static string settingsapp_text_debugErrorLog {
            get {
                return ResourceManager.GetString("settingsapp_text_debugErrorLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Expert mode workouts
        ///.
        /// </summary>
        internal static string settingsapp_text_debugWorkouts {
            get {
                return ResourceManager.GetString("settingsapp_text_debugWorkouts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete data
        ///.
        /// </summary>
        internal static string settingsapp_text_deletedata {
            get {
                return ResourceManager.GetString("settingsapp_text_deletedata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Workouts configuration
        ///.
        /// </summary>
        internal static string settingsapp_text_workouts {
            get {
                return ResourceManager.GetString("settingsapp_text_workouts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a APP SETTINGS
        ///.
        /// </summary>
        internal static string settingsapp_title {
            get {
                return ResourceManager.GetString("settingsapp_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Inactive measure
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_10 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Active measure
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_11 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Critical measure
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_12 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Thresholds of the measurements
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_17 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_17", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Blood pressure
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_2 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Heart rate
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_4 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Benchmark
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_52 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_52", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Measurements details
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_55 {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_55", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Max
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_maxvalue {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_maxvalue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Min
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_minvalue {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_minvalue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Referance
        ///.
        /// </summary>
        internal static string settingsappworkout_measure_range {
            get {
                return ResourceManager.GetString("settingsappworkout_measure_range", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Configurazione workouts expert mode
        ///.
        /// </summary>
        internal static string settingsappworkout_subtitle {
            get {
                return ResourceManager.GetString("settingsappworkout_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a DEVELOPER MODE
        ///.
        /// </summary>
        internal static string settingsdeveloper_title {
            get {
                return ResourceManager.GetString("settingsdeveloper_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Current device
        ///.
        /// </summary>
        internal static string settingsdevices_current {
            get {
                return ResourceManager.GetString("settingsdevices_current", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete measured data 
        ///.
        /// </summary>
        internal static string settingsdevices_detail_datareset {
            get {
                return ResourceManager.GetString("settingsdevices_detail_datareset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device disassociation
        ///.
        /// </summary>
        internal static string settingsdevices_detail_delete {
            get {
                return ResourceManager.GetString("settingsdevices_detail_delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete all 
        ///.
        /// </summary>
        internal static string settingsdevices_detail_factoryreset {
            get {
                return ResourceManager.GetString("settingsdevices_detail_factoryreset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a New device
        ///.
        /// </summary>
        internal static string settingsdevices_detail_newdevice {
            get {
                return ResourceManager.GetString("settingsdevices_detail_newdevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select device
        ///.
        /// </summary>
        internal static string settingsdevices_detail_selectdevice {
            get {
                return ResourceManager.GetString("settingsdevices_detail_selectdevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select the type of operation to perform
        ///.
        /// </summary>
        internal static string settingsdevices_subtitle {
            get {
                return ResourceManager.GetString("settingsdevices_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a RESET
        ///.
        /// </summary>
        internal static string settingsdevices_text_datareset {
            get {
                return ResourceManager.GetString("settingsdevices_text_datareset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a DELETE
        ///.
        /// </summary>
        internal static string settingsdevices_text_delete {
            get {
                return ResourceManager.GetString("settingsdevices_text_delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a DELETE ALL
        ///.
        /// </summary>
        internal static string settingsdevices_text_factoryreset {
            get {
                return ResourceManager.GetString("settingsdevices_text_factoryreset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a NEW DEVICE
        ///.
        /// </summary>
        internal static string settingsdevices_text_newdevice {
            get {
                return ResourceManager.GetString("settingsdevices_text_newdevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a SELECT DEVICE
        ///.
        /// </summary>
        internal static string settingsdevices_text_selectdevice {
            get {
                return ResourceManager.GetString("settingsdevices_text_selectdevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a DEVICE MANAGEMENT
        ///.
        /// </summary>
        internal static string settingsdevices_title {
            get {
                return ResourceManager.GetString("settingsdevices_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Information about the application
        ///.
        /// </summary>
        internal static string settingsmenu_detail_app {
            get {
                return ResourceManager.GetString("settingsmenu_detail_app", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device Settings
        ///.
        /// </summary>
        internal static string settingsmenu_detail_devices {
            get {
                return ResourceManager.GetString("settingsmenu_detail_devices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Forced logout 
        ///.
        /// </summary>
        internal static string settingsmenu_detail_logout {
            get {
                return ResourceManager.GetString("settingsmenu_detail_logout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Manage the associations of references and users
        ///.
        /// </summary>
        internal static string settingsmenu_detail_users {
            get {
                return ResourceManager.GetString("settingsmenu_detail_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select and manage the devices associated with the user
        ///.
        /// </summary>
        internal static string settingsmenu_subtitle {
            get {
                return ResourceManager.GetString("settingsmenu_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Application
        ///.
        /// </summary>
        internal static string settingsmenu_text_app {
            get {
                return ResourceManager.GetString("settingsmenu_text_app", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Device settings
        ///.
        /// </summary>
        internal static string settingsmenu_text_devices {
            get {
                return ResourceManager.GetString("settingsmenu_text_devices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Forced logout
        ///.
        /// </summary>
        internal static string settingsmenu_text_logout {
            get {
                return ResourceManager.GetString("settingsmenu_text_logout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Users
        ///.
        /// </summary>
        internal static string settingsmenu_text_users {
            get {
                return ResourceManager.GetString("settingsmenu_text_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a SETTINGS
        ///.
        /// </summary>
        internal static string settingsmenu_title {
            get {
                return ResourceManager.GetString("settingsmenu_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Signature could not be saved. Please retry
        ///.
        /// </summary>
        internal static string signature_could_not_be_saved {
            get {
                return ResourceManager.GetString("signature_could_not_be_saved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Storage access required
        ///.
        /// </summary>
        internal static string storage_required {
            get {
                return ResourceManager.GetString("storage_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Configuration table does not exist
        ///.
        /// </summary>
        internal static string table_config_not_exists {
            get {
                return ResourceManager.GetString("table_config_not_exists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The application will be reset to update the displayed language.
        ///.
        /// </summary>
        internal static string the_app_will_be_reset_to_update_the_displayed_language {
            get {
                return ResourceManager.GetString("the_app_will_be_reset_to_update_the_displayed_language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The CynoTix contract has been updated. If the app does not support the new functional or structural specifications, please check the new features from the SETTINGS &gt; APPLICATION &gt; APP INFORMATION menu
        ///.
        /// </summary>
        internal static string the_contract_has_been_updated_check_the_new_features_from_the_SETTINGS_APPLICATION_APP_INFORMATION_menu {
            get {
                return ResourceManager.GetString("the_contract_has_been_updated_check_the_new_features_from_the_SETTINGS_APPLICATION_APP_INFORMATION_menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The firmware installed on the device is the latest available.
        ///.
        /// </summary>
        internal static string the_firmware_installed_is_the_latest_available {
            get {
                return ResourceManager.GetString("the_firmware_installed_is_the_latest_available", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The following devices have low battery. It is recommended to recharge the devices as soon as possible.
        ///.
        /// </summary>
        internal static string the_following_devices_have_low_battery_it_is_recommended_to_recharge_the_devices_as_soon_as_possible {
            get {
                return ResourceManager.GetString("the_following_devices_have_low_battery_it_is_recommended_to_recharge_the_devices_as_soon_as_possible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The user and all related data will be permanently deleted from the system
        ///.
        /// </summary>
        internal static string the_user_and_all_related_data_will_be_permanently_deleted_from_the_system {
            get {
                return ResourceManager.GetString("the_user_and_all_related_data_will_be_permanently_deleted_from_the_system", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to check subscription
        ///.
        /// </summary>
        internal static string unable_to_check_subscription {
            get {
                return ResourceManager.GetString("unable_to_check_subscription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to complete AskActivityCount request
        ///.
        /// </summary>
        internal static string unable_to_complete_AskActivityCount_request {
            get {
                return ResourceManager.GetString("unable_to_complete_AskActivityCount_request", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to connect to internet
        ///.
        /// </summary>
        internal static string unable_to_connect_to_internet {
            get {
                return ResourceManager.GetString("unable_to_connect_to_internet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to connect to the device
        ///.
        /// </summary>
        internal static string unable_to_connect_to_the_device {
            get {
                return ResourceManager.GetString("unable_to_connect_to_the_device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to delete user
        ///.
        /// </summary>
        internal static string unable_to_delete_user {
            get {
                return ResourceManager.GetString("unable_to_delete_user", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to download configurations. Contact support. Contract code verification.
        ///.
        /// </summary>
        internal static string unable_to_download_app_configuration_contact_support_contract_code_verification {
            get {
                return ResourceManager.GetString("unable_to_download_app_configuration_contact_support_contract_code_verification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to download privacy info
        ///.
        /// </summary>
        internal static string unable_to_download_privacy_info {
            get {
                return ResourceManager.GetString("unable_to_download_privacy_info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to initialize thresholds
        ///.
        /// </summary>
        internal static string unable_to_initialize_thresholds {
            get {
                return ResourceManager.GetString("unable_to_initialize_thresholds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to retrieve device firmware
        ///.
        /// </summary>
        internal static string unable_to_retrieve_device_firmware {
            get {
                return ResourceManager.GetString("unable_to_retrieve_device_firmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to retrieve users list
        ///.
        /// </summary>
        internal static string unable_to_retrieve_users_list {
            get {
                return ResourceManager.GetString("unable_to_retrieve_users_list", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to save document
        ///.
        /// </summary>
        internal static string unable_to_save_document {
            get {
                return ResourceManager.GetString("unable_to_save_document", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to save privacy
        ///.
        /// </summary>
        internal static string unable_to_save_privacy {
            get {
                return ResourceManager.GetString("unable_to_save_privacy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to save the imag
        ///.
        /// </summary>
        internal static string unable_to_save_the_image {
            get {
                return ResourceManager.GetString("unable_to_save_the_image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to send files
        ///.
        /// </summary>
        internal static string unable_to_send_files {
            get {
                return ResourceManager.GetString("unable_to_send_files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to start session listen because device not connected
        ///.
        /// </summary>
        internal static string unable_to_start_session_listen_for_device_not_connected {
            get {
                return ResourceManager.GetString("unable_to_start_session_listen_for_device_not_connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to start the measurement session
        ///.
        /// </summary>
        internal static string unable_to_start_the_measurement {
            get {
                return ResourceManager.GetString("unable_to_start_the_measurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to start video call
        ///.
        /// </summary>
        internal static string unable_to_start_video_call {
            get {
                return ResourceManager.GetString("unable_to_start_video_call", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to update firmware
        ///.
        /// </summary>
        internal static string unable_to_update_firmware {
            get {
                return ResourceManager.GetString("unable_to_update_firmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Undo
        ///.
        /// </summary>
        internal static string undo {
            get {
                return ResourceManager.GetString("undo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unknown error
        ///.
        /// </summary>
        internal static string unknown_error {
            get {
                return ResourceManager.GetString("unknown_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Update successfully completed
        ///.
        /// </summary>
        internal static string update_successfully_completed {
            get {
                return ResourceManager.GetString("update_successfully_completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Upload error
        ///.
        /// </summary>
        internal static string upload_error {
            get {
                return ResourceManager.GetString("upload_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Surname
        ///.
        /// </summary>
        internal static string userbio_class {
            get {
                return ResourceManager.GetString("userbio_class", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Name
        ///.
        /// </summary>
        internal static string userbio_class1 {
            get {
                return ResourceManager.GetString("userbio_class1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Running step
        ///.
        /// </summary>
        internal static string userbio_steprun {
            get {
                return ResourceManager.GetString("userbio_steprun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Backwards step
        ///.
        /// </summary>
        internal static string userbio_stepswim {
            get {
                return ResourceManager.GetString("userbio_stepswim", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Lateral step
        ///.
        /// </summary>
        internal static string userbio_stepswim1 {
            get {
                return ResourceManager.GetString("userbio_stepswim1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Walking step
        ///.
        /// </summary>
        internal static string userbio_stepwalk {
            get {
                return ResourceManager.GetString("userbio_stepwalk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Biometric data and step estimate
        ///.
        /// </summary>
        internal static string userbio_subtitle {
            get {
                return ResourceManager.GetString("userbio_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Biometric user data
        ///.
        /// </summary>
        internal static string userbio_title {
            get {
                return ResourceManager.GetString("userbio_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Calibrate
        ///.
        /// </summary>
        internal static string userbpcalibration_calibrate {
            get {
                return ResourceManager.GetString("userbpcalibration_calibrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Error on calculating the value
        ///.
        /// </summary>
        internal static string userbpcalibration_calibrationerror_text {
            get {
                return ResourceManager.GetString("userbpcalibration_calibrationerror_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Calibration error
        ///.
        /// </summary>
        internal static string userbpcalibration_calibrationerror_title {
            get {
                return ResourceManager.GetString("userbpcalibration_calibrationerror_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a connection error
        ///.
        /// </summary>
        internal static string userbpcalibration_deviceerror_text {
            get {
                return ResourceManager.GetString("userbpcalibration_deviceerror_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Blood pressure device calibrated
        ///.
        /// </summary>
        internal static string userbpcalibration_devicesuccess_text {
            get {
                return ResourceManager.GetString("userbpcalibration_devicesuccess_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Diastolic pressure
        ///.
        /// </summary>
        internal static string userbpcalibration_diastolic {
            get {
                return ResourceManager.GetString("userbpcalibration_diastolic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mmHG
        ///.
        /// </summary>
        internal static string userbpcalibration_diastolic_placeholder {
            get {
                return ResourceManager.GetString("userbpcalibration_diastolic_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Write the desired value in the fields and then presso the CALIBRATE key
        ///.
        /// </summary>
        internal static string userbpcalibration_info {
            get {
                return ResourceManager.GetString("userbpcalibration_info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Systolic pressure
        ///.
        /// </summary>
        internal static string userbpcalibration_systolic {
            get {
                return ResourceManager.GetString("userbpcalibration_systolic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a mmHG
        ///.
        /// </summary>
        internal static string userbpcalibration_systolic_placeholder {
            get {
                return ResourceManager.GetString("userbpcalibration_systolic_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a BLOOD PRESSURE CALIBRATION
        ///.
        /// </summary>
        internal static string userbpcalibration_title {
            get {
                return ResourceManager.GetString("userbpcalibration_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Countries
        ///.
        /// </summary>
        internal static string userconfig_birthcountry {
            get {
                return ResourceManager.GetString("userconfig_birthcountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Birth date
        ///.
        /// </summary>
        internal static string userconfig_birthday {
            get {
                return ResourceManager.GetString("userconfig_birthday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Birth Place
        ///.
        /// </summary>
        internal static string userconfig_birthsite {
            get {
                return ResourceManager.GetString("userconfig_birthsite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Iden Code
        ///.
        /// </summary>
        internal static string userconfig_dni {
            get {
                return ResourceManager.GetString("userconfig_dni", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Primary care doctor
        ///.
        /// </summary>
        internal static string userconfig_doctor {
            get {
                return ResourceManager.GetString("userconfig_doctor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Select
        ///.
        /// </summary>
        internal static string userconfig_doctor_placeholder {
            get {
                return ResourceManager.GetString("userconfig_doctor_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a E-mail
        ///.
        /// </summary>
        internal static string userconfig_email {
            get {
                return ResourceManager.GetString("userconfig_email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Mobile number for emergency
        ///.
        /// </summary>
        internal static string userconfig_emergency {
            get {
                return ResourceManager.GetString("userconfig_emergency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Enter the mobile number to receive messages in case of emergency
        ///.
        /// </summary>
        internal static string userconfig_emergency_placeholder {
            get {
                return ResourceManager.GetString("userconfig_emergency_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The date format is not correct. Please enter a valid date and retry.
        ///.
        /// </summary>
        internal static string userconfig_error_text {
            get {
                return ResourceManager.GetString("userconfig_error_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Data error
        ///.
        /// </summary>
        internal static string userconfig_error_title {
            get {
                return ResourceManager.GetString("userconfig_error_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Nome
        ///.
        /// </summary>
        internal static string userconfig_firstname {
            get {
                return ResourceManager.GetString("userconfig_firstname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Gender
        ///.
        /// </summary>
        internal static string userconfig_gender {
            get {
                return ResourceManager.GetString("userconfig_gender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Female
        ///.
        /// </summary>
        internal static string userconfig_gender_F {
            get {
                return ResourceManager.GetString("userconfig_gender_F", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Male
        ///.
        /// </summary>
        internal static string userconfig_gender_M {
            get {
                return ResourceManager.GetString("userconfig_gender_M", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Height
        ///.
        /// </summary>
        internal static string userconfig_height {
            get {
                return ResourceManager.GetString("userconfig_height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Cognome
        ///.
        /// </summary>
        internal static string userconfig_lastname {
            get {
                return ResourceManager.GetString("userconfig_lastname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Company id for employee app
        ///.
        /// </summary>
        internal static string userconfig_referencecompany {
            get {
                return ResourceManager.GetString("userconfig_referencecompany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a CO12345
        ///.
        /// </summary>
        internal static string userconfig_referencecompany_placeholder {
            get {
                return ResourceManager.GetString("userconfig_referencecompany_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Company code for employee app
        ///.
        /// </summary>
        internal static string userconfig_references2Id {
            get {
                return ResourceManager.GetString("userconfig_references2Id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a CO12345
        ///.
        /// </summary>
        internal static string userconfig_references2Id_placeholder {
            get {
                return ResourceManager.GetString("userconfig_references2Id_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a E-mail to send tests
        ///.
        /// </summary>
        internal static string userconfig_reportEmail {
            get {
                return ResourceManager.GetString("userconfig_reportEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Enter the user&apos;s personal data and save
        ///.
        /// </summary>
        internal static string userconfig_subtitle {
            get {
                return ResourceManager.GetString("userconfig_subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Telephone
        ///.
        /// </summary>
        internal static string userconfig_telephone {
            get {
                return ResourceManager.GetString("userconfig_telephone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a USER SETTINGS
        ///.
        /// </summary>
        internal static string userconfig_title {
            get {
                return ResourceManager.GetString("userconfig_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Weight
        ///.
        /// </summary>
        internal static string userconfig_weight {
            get {
                return ResourceManager.GetString("userconfig_weight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a If you want to delegate this phone to a family member or to another user, make sure that the device is not connected to the Bluetooth platform. Open the device menu &gt; Device settings &gt; Unpair all devices. In this way the user who uses this mobile phone will be able to measure his own health data independently.
        ///.
        /// </summary>
        internal static string userlogin_cantlogin {
            get {
                return ResourceManager.GetString("userlogin_cantlogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Use of the device and its services implies an unconditional acceptance of the terms with the exclusion of the manufacturer and its acceptable use policy: in particular, but without limitation, it is expressly defined as improper, any use of the service aimed providing misleading information and causing annoyance, annoyance or serious breach of privacy with respect to third parties or their employees; releasing and/or sea disseminate statements of a racist, pornographic, libelous or defamatory nature; inserting and / or posting ewe transmitting on the same service any content of a religious, political, profane or liable to be attributable primarily to the criminal or civil sphere (among others those deriving from the infringement of a right of third parties or resulting from the disclosure of improper content).
        ///.
        /// </summary>
        internal static string userlogin_disclaimer {
            get {
                return ResourceManager.GetString("userlogin_disclaimer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Terms and Conditions
        ///.
        /// </summary>
        internal static string userlogin_disclaimertitle {
            get {
                return ResourceManager.GetString("userlogin_disclaimertitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Email or password is incorrect: please try again
        ///.
        /// </summary>
        internal static string userlogin_errornewtoken_text {
            get {
                return ResourceManager.GetString("userlogin_errornewtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Validation Error
        ///.
        /// </summary>
        internal static string userlogin_errornewtoken_title {
            get {
                return ResourceManager.GetString("userlogin_errornewtoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Lost password?.
        /// </summary>
        internal static string userlogin_lost_password {
            get {
                return ResourceManager.GetString("userlogin_lost_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a An error occurred while resending the activation email
        ///.
        /// </summary>
        internal static string userlogin_oknewtoken_text {
            get {
                return ResourceManager.GetString("userlogin_oknewtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Account not activated
        ///.
        /// </summary>
        internal static string userlogin_oknewtoken_title {
            get {
                return ResourceManager.GetString("userlogin_oknewtoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Password reset?.
        /// </summary>
        internal static string userlogin_passwordreset {
            get {
                return ResourceManager.GetString("userlogin_passwordreset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Resend Email Activation?.
        /// </summary>
        internal static string userlogin_sendactivationemail {
            get {
                return ResourceManager.GetString("userlogin_sendactivationemail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Account not verified: please check your email registered email box and click on the confirmation link
        ///.
        /// </summary>
        internal static string userlogin_timenewtoken_text1 {
            get {
                return ResourceManager.GetString("userlogin_timenewtoken_text1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Account not activated
        ///.
        /// </summary>
        internal static string userlogin_timenewtoken_title1 {
            get {
                return ResourceManager.GetString("userlogin_timenewtoken_title1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Too many attempts from the same ip
        ///.
        /// </summary>
        internal static string userlogin_toomanynewtoken_text {
            get {
                return ResourceManager.GetString("userlogin_toomanynewtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Too many attempts
        ///.
        /// </summary>
        internal static string userlogin_toomanynewtoken_title {
            get {
                return ResourceManager.GetString("userlogin_toomanynewtoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Welcome to the app
        ///.
        /// </summary>
        internal static string userlogin_welcome {
            get {
                return ResourceManager.GetString("userlogin_welcome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a NO
        ///.
        /// </summary>
        internal static string usermenu_deletedataconfirm_result {
            get {
                return ResourceManager.GetString("usermenu_deletedataconfirm_result", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Action 
        ///.
        /// </summary>
        internal static string usermenu_deletedataconfirm_success {
            get {
                return ResourceManager.GetString("usermenu_deletedataconfirm_success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete user data saved on the device or mobile devices already synchronized with central
        ///.
        /// </summary>
        internal static string usermenu_deletedataconfirm_text {
            get {
                return ResourceManager.GetString("usermenu_deletedataconfirm_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete local data
        ///.
        /// </summary>
        internal static string usermenu_deletedataconfirm_title {
            get {
                return ResourceManager.GetString("usermenu_deletedataconfirm_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a NO
        ///.
        /// </summary>
        internal static string usermenu_deleteuserconfirm_result {
            get {
                return ResourceManager.GetString("usermenu_deleteuserconfirm_result", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Action 
        ///.
        /// </summary>
        internal static string usermenu_deleteuserconfirm_success {
            get {
                return ResourceManager.GetString("usermenu_deleteuserconfirm_success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a The user and all related data will be permanently deleted from the system
        ///.
        /// </summary>
        internal static string usermenu_deleteuserconfirm_text {
            get {
                return ResourceManager.GetString("usermenu_deleteuserconfirm_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete user
        ///.
        /// </summary>
        internal static string usermenu_deleteuserconfirm_title {
            get {
                return ResourceManager.GetString("usermenu_deleteuserconfirm_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a User biometric data - Your age determines the heart rate thresholds
        ///.
        /// </summary>
        internal static string usermenu_detail_bio {
            get {
                return ResourceManager.GetString("usermenu_detail_bio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Blood pressure calibration. It allows to calibrate the user&apos;s wearable device that processes blood pressure levels, it requires an internet connection and the presence of an additional device capable of measuring blood pressure
        ///.
        /// </summary>
        internal static string usermenu_detail_bpcalibration {
            get {
                return ResourceManager.GetString("usermenu_detail_bpcalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Health diary related to cardio-health
        ///.
        /// </summary>
        internal static string usermenu_detail_cardio {
            get {
                return ResourceManager.GetString("usermenu_detail_cardio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Data entry for setting physical parameters of the user and setting the warning and critical thresholds
        ///.
        /// </summary>
        internal static string usermenu_detail_config {
            get {
                return ResourceManager.GetString("usermenu_detail_config", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete user data saved on mobile devices or temporarily deleted on central servers
        ///.
        /// </summary>
        internal static string usermenu_detail_deletedata {
            get {
                return ResourceManager.GetString("usermenu_detail_deletedata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete the user and its data, deleted communities, addresses, health conditions, measured data, medicine and payments
        ///so that the mobile phone can be delegated to other users of the application. This operation will affect all the phone&apos;s users
        ///.
        /// </summary>
        internal static string usermenu_detail_deleteuser {
            get {
                return ResourceManager.GetString("usermenu_detail_deleteuser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Information about the application
        ///.
        /// </summary>
        internal static string usermenu_detail_downloadconfig {
            get {
                return ResourceManager.GetString("usermenu_detail_downloadconfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Main user information, email, phone, birth date in the account creation phase
        ///.
        /// </summary>
        internal static string usermenu_detail_meta {
            get {
                return ResourceManager.GetString("usermenu_detail_meta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Management of the privacy options of one&apos;s data
        ///.
        /// </summary>
        internal static string usermenu_detail_privacy {
            get {
                return ResourceManager.GetString("usermenu_detail_privacy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Enable scheduled measurements
        ///.
        /// </summary>
        internal static string usermenu_detail_programmedmeasures {
            get {
                return ResourceManager.GetString("usermenu_detail_programmedmeasures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Relative associations
        ///.
        /// </summary>
        internal static string usermenu_detail_relatives {
            get {
                return ResourceManager.GetString("usermenu_detail_relatives", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Warnings and critical values configuration
        ///.
        /// </summary>
        internal static string usermenu_detail_warnings {
            get {
                return ResourceManager.GetString("usermenu_detail_warnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Configuration minimum, average or long term workout
        ///.
        /// </summary>
        internal static string usermenu_detail_workouts {
            get {
                return ResourceManager.GetString("usermenu_detail_workouts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Biometric data
        ///.
        /// </summary>
        internal static string usermenu_text_bio {
            get {
                return ResourceManager.GetString("usermenu_text_bio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Blood Pressure Calibration
        ///.
        /// </summary>
        internal static string usermenu_text_bpcalibration {
            get {
                return ResourceManager.GetString("usermenu_text_bpcalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Cardio diaries
        ///.
        /// </summary>
        internal static string usermenu_text_cardio {
            get {
                return ResourceManager.GetString("usermenu_text_cardio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Personal settings
        ///.
        /// </summary>
        internal static string usermenu_text_config {
            get {
                return ResourceManager.GetString("usermenu_text_config", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete data
        ///.
        /// </summary>
        internal static string usermenu_text_deletedata {
            get {
                return ResourceManager.GetString("usermenu_text_deletedata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Delete user
        ///.
        /// </summary>
        internal static string usermenu_text_deleteuser {
            get {
                return ResourceManager.GetString("usermenu_text_deleteuser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Information about the application
        ///.
        /// </summary>
        internal static string usermenu_text_downloadconfig {
            get {
                return ResourceManager.GetString("usermenu_text_downloadconfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Meta user data
        ///.
        /// </summary>
        internal static string usermenu_text_meta {
            get {
                return ResourceManager.GetString("usermenu_text_meta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Privacy settings
        ///.
        /// </summary>
        internal static string usermenu_text_privacy {
            get {
                return ResourceManager.GetString("usermenu_text_privacy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Scheduled Measurements
        ///.
        /// </summary>
        internal static string usermenu_text_programmedmeasures {
            get {
                return ResourceManager.GetString("usermenu_text_programmedmeasures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Alert threshold settings
        ///.
        /// </summary>
        internal static string usermenu_text_users {
            get {
                return ResourceManager.GetString("usermenu_text_users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Relatives
        ///.
        /// </summary>
        internal static string usermenu_text_warnings {
            get {
                return ResourceManager.GetString("usermenu_text_warnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Workouts
        ///.
        /// </summary>
        internal static string usermenu_text_workouts {
            get {
                return ResourceManager.GetString("usermenu_text_workouts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Iden Code
        ///.
        /// </summary>
        internal static string userregister_dni {
            get {
                return ResourceManager.GetString("userregister_dni", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Initital credentials or password saved not correct. Please try again
        ///.
        /// </summary>
        internal static string userregister_errorform_text {
            get {
                return ResourceManager.GetString("userregister_errorform_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Form Error
        ///.
        /// </summary>
        internal static string userregister_errorform_title {
            get {
                return ResourceManager.GetString("userregister_errorform_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Invalid E-mail or wrong password. Please retry
        ///.
        /// </summary>
        internal static string userregister_errornewtoken_text {
            get {
                return ResourceManager.GetString("userregister_errornewtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to modify
        ///.
        /// </summary>
        internal static string userregister_errornewtoken_title {
            get {
                return ResourceManager.GetString("userregister_errornewtoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Invalid E-mail address or saved credentials. Please retry
        ///.
        /// </summary>
        internal static string userregister_errortoken_text {
            get {
                return ResourceManager.GetString("userregister_errortoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Token Error
        ///.
        /// </summary>
        internal static string userregister_errortoken_title {
            get {
                return ResourceManager.GetString("userregister_errortoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Send code
        ///.
        /// </summary>
        internal static string userregister_newtoken {
            get {
                return ResourceManager.GetString("userregister_newtoken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Invalid E-mail or wrong password: please try again
        ///.
        /// </summary>
        internal static string userregister_newtoken_text {
            get {
                return ResourceManager.GetString("userregister_newtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Account data incomplete please retry
        ///.
        /// </summary>
        internal static string userregister_okform_text {
            get {
                return ResourceManager.GetString("userregister_okform_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Incomplete form
        ///.
        /// </summary>
        internal static string userregister_okform_title {
            get {
                return ResourceManager.GetString("userregister_okform_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a User modification completed
        ///.
        /// </summary>
        internal static string userregister_oknewtoken_text {
            get {
                return ResourceManager.GetString("userregister_oknewtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Modified user
        ///.
        /// </summary>
        internal static string userregister_oknewtoken_title {
            get {
                return ResourceManager.GetString("userregister_oknewtoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Validation code verification performed
        ///.
        /// </summary>
        internal static string userregister_oktoken_text {
            get {
                return ResourceManager.GetString("userregister_oktoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Completed validation
        ///.
        /// </summary>
        internal static string userregister_oktoken_title {
            get {
                return ResourceManager.GetString("userregister_oktoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Password
        ///.
        /// </summary>
        internal static string userregister_password {
            get {
                return ResourceManager.GetString("userregister_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Modify
        ///.
        /// </summary>
        internal static string userregister_register {
            get {
                return ResourceManager.GetString("userregister_register", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Relatives
        ///.
        /// </summary>
        internal static string userregister_relatives {
            get {
                return ResourceManager.GetString("userregister_relatives", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Telephone
        ///.
        /// </summary>
        internal static string userregister_telephone {
            get {
                return ResourceManager.GetString("userregister_telephone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Too many attempts to send verification code: please wait
        ///.
        /// </summary>
        internal static string userregister_timenewtoken_text {
            get {
                return ResourceManager.GetString("userregister_timenewtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Unable to send
        ///.
        /// </summary>
        internal static string userregister_timenewtoken_title {
            get {
                return ResourceManager.GetString("userregister_timenewtoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a User settings
        ///.
        /// </summary>
        internal static string userregister_title {
            get {
                return ResourceManager.GetString("userregister_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Access code
        ///.
        /// </summary>
        internal static string userregister_token {
            get {
                return ResourceManager.GetString("userregister_token", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Email code
        ///.
        /// </summary>
        internal static string userregister_token_placeholder {
            get {
                return ResourceManager.GetString("userregister_token_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Too many attempts from the same ip
        ///.
        /// </summary>
        internal static string userregister_toomanynewtoken_text {
            get {
                return ResourceManager.GetString("userregister_toomanynewtoken_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Too many attempts
        ///.
        /// </summary>
        internal static string userregister_toomanynewtoken_title {
            get {
                return ResourceManager.GetString("userregister_toomanynewtoken_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Validation
        ///.
        /// </summary>
        internal static string userregister_validate {
            get {
                return ResourceManager.GetString("userregister_validate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Incorrect field format. Please modify the data and retry.Please enter {0}
        ///.
        /// </summary>
        internal static string validation_error_empty {
            get {
                return ResourceManager.GetString("validation_error_empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Incorrect field format. Please modify the data and retry.{0} not valid
        ///.
        /// </summary>
        internal static string validation_error_invalid {
            get {
                return ResourceManager.GetString("validation_error_invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Video call
        ///.
        /// </summary>
        internal static string videocall_title {
            get {
                return ResourceManager.GetString("videocall_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Web address not configured
        ///.
        /// </summary>
        internal static string web_address_not_configured {
            get {
                return ResourceManager.GetString("web_address_not_configured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a      App is uploading user data from central server, please wait for process completion.
        ///.
        /// </summary>
        internal static string welcome_message_1 {
            get {
                return ResourceManager.GetString("welcome_message_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a      For the first activation, make sure that a service is available to connect to a network with internet connection and that the mobile phone is not connected to bluetooth while installing the application.
        ///.
        /// </summary>
        internal static string welcome_message_2 {
            get {
                return ResourceManager.GetString("welcome_message_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Only after completing the installation you can proceed with the use of the app.
        ///.
        /// </summary>
        internal static string welcome_message_3 {
            get {
                return ResourceManager.GetString("welcome_message_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Your ESSENTIAL App is loading...
        ///.
        /// </summary>
        internal static string welcome_title {
            get {
                return ResourceManager.GetString("welcome_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Without bluetooth, the application cannot work. Enable the function and then restart the app.
        ///.
        /// </summary>
        internal static string without_BLE_the_app_cannot_work {
            get {
                return ResourceManager.GetString("without_BLE_the_app_cannot_work", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Without camera, the application cannot work. Enable the camera function and then restart the app
        ///.
        /// </summary>
        internal static string without_camera_the_app_cannot_work {
            get {
                return ResourceManager.GetString("without_camera_the_app_cannot_work", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Without geolocation, the application cannot work. Enable the Geolocation function and then restart the app
        ///.
        /// </summary>
        internal static string without_geolocation_the_app_cannot_work {
            get {
                return ResourceManager.GetString("without_geolocation_the app_cannot_work", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Without the microphone, the application cannot work. Enable the microphone function and then restart the app
        ///.
        /// </summary>
        internal static string without_microphone_the_app_cannot_work {
            get {
                return ResourceManager.GetString("without_microphone_the_app_cannot_work", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Without storage, the application cannot work. Enable the storage function and then restart the app
        ///.
        /// </summary>
        internal static string without_storage_the_app_cannot_work {
            get {
                return ResourceManager.GetString("without_storage_the_app_cannot_work", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Advanced workout
        ///.
        /// </summary>
        internal static string workouts_launcher_title {
            get {
                return ResourceManager.GetString("workouts_launcher_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Yes
        ///.
        /// </summary>
        internal static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a You have not provided the necessary permissions
        ///.
        /// </summary>
        internal static string you_have_not_provided_the_necessary_permissions {
            get {
                return ResourceManager.GetString("you_have_not_provided_the_necessary_permissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a You must consent to the mandatory privacy conditions
        ///.
        /// </summary>
        internal static string you_must_agree_to_the_mandatory_privacy_conditions {
            get {
                return ResourceManager.GetString("you_must_agree_to_the_mandatory_privacy_conditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a You must enter the email address used during registration
        ///.
        /// </summary>
        internal static string you_must_enter_the_email_address_used_during_registration {
            get {
                return ResourceManager.GetString("you_must_enter_the_email_address_used_during_registration", resourceCulture);
            }
        }
    }
}
