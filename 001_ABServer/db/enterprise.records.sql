-- Enterprise tables that saves and lists of FABDataService and ABUtilityService name.

-- Training videos the help lists (seq, title, a link in Hindi and in English).
CREATE TABLE ab_video_link (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, seq int NOT NULL DEFAULT 0, title varchar(200) NULL,
  description varchar(500) NULL, hindi_link varchar(500) NULL, english_link varchar(500) NULL, sync_state int NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Notifications from one user to another (Save_Notification), or to the users of enterprises of
-- a type, product and trial state when to_user_id is empty.
CREATE TABLE ent_notification (
  id char(36) NOT NULL PRIMARY KEY, updated_at datetime NULL, enterprise_id char(36) NULL, from_user_id char(36) NULL,
  to_user_id char(36) NULL, message text NULL, enterprise_type int NOT NULL DEFAULT 0, product_type int NOT NULL DEFAULT 0,
  is_trial int NOT NULL DEFAULT 0, is_read int NOT NULL DEFAULT 0, sync_state int NOT NULL DEFAULT 0,
  KEY ix_ent_notification_to (to_user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
